using System;
using System.ComponentModel;
using TalbeNia.Shared;

namespace TalbeNia.Communicator
{
    /// <summary>
    /// Base for a unit link. Subclasses own the worker's DoWork and ProgressChanged handlers and
    /// raise DataReceived through OnDataReceived.
    /// </summary>
    public abstract class Adapter : IDisposable
    {
        protected BackgroundWorker _backgroundWorker;

        protected bool _disPosed = false;
        /// <summary>
        /// 소멸자
        /// </summary>
        ~Adapter()
        {
            // Finalizer path passes false so Dispose(bool) must not touch other managed objects
            // here.
            this.Dispose(false);
        }
        /// <summary>
        /// Adapter class의 인스턴스를 생성하는 함수
        /// </summary>
        public Adapter()
        {
            // The worker is wired here but never started in this class; a subclass decides when to
            // run it.
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.WorkerReportsProgress = true;
            // Cancellation is enabled so Close in a subclass can stop the DoWork loop.
            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.DoWork += new DoWorkEventHandler(_backgroundWorker_DoWork);
            _backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(_backgroundWorker_ProgressChanged);
        }
        /// <summary>
        /// 리소스를 해제
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Dispose(true) already released everything, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 관리되는 리소스를 해제
        /// </summary>
        public abstract void Dispose(bool manage);
        /// <summary>
        /// 통신을 시작하는 함수
        /// </summary>
        /// <returns>true : 정상, false :비정상</returns>
        public abstract bool Open();
        /// <summary>
        /// 통신을 종료하는 함수
        /// </summary>
        public abstract void Close();
        /// <summary>
        /// DataReceived 메소드를 호출한다
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDataReceived(BytesReceiveEventArgs e)
        {
            // Returns quietly when nobody is subscribed.
            if (DataReceived != null)
            {
                DataReceived(this, e);
            }
        }
        /// <summary>
        /// _backgroundWorker 의 작업을 실행할 DoWork 이벤트 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected abstract void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e);
        /// <summary>
        /// _backgroundWorker의 진행상태표시를 하는 ProgressChanged이벤트 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected abstract void _backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e);
        /// <summary>
        /// 데이터가 수신되었다는 이벤트
        /// </summary>
        public event EventHandler<BytesReceiveEventArgs> DataReceived;
    }

}
