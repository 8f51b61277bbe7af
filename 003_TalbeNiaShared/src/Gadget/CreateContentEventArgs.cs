/*
 * Event argument carrying one parser-built object of type T, set once in the constructor and
 * exposed read-only.
 */
using System;

namespace TalbeNia.Shared.Gadget
{
    /// <summary>
    /// 파서가 만든 객체를 이벤트로 전달합니다.
    /// </summary>
    public class CreateContentEventArgs<T> : EventArgs
    {
        public CreateContentEventArgs(T content)
        {
            _content = content;
        }

        public T Content
        {
            get { return _content; }
        }

        private T _content;
    }
}
