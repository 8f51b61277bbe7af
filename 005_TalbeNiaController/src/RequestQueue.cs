using System.Collections.Generic;

namespace TalbeNia.Controller
{
    /// <summary>
    /// The option writer's requests waiting to be sent, highest priority first and in arrival
    /// order within a priority, and the one request whose reply is awaited. Safe to use from the
    /// UI thread and the worker thread at once.
    /// </summary>
    public class RequestQueue
    {
        private readonly object _lock = new object();
        private List<IndoorOptionRequest> _requests = new List<IndoorOptionRequest>();
        private IndoorOptionRequest _itemOnRequest;

        public int Count
        {
            get { lock (_lock) return _requests.Count; }
        }

        /// <summary>
        /// The request sent last, until it is cleared; null when none is awaited.
        /// </summary>
        public IndoorOptionRequest ItemOnRequest
        {
            get { lock (_lock) return _itemOnRequest; }
        }

        /// <summary>
        /// True while a write waits in the queue.
        /// </summary>
        public bool HasWriteRequest
        {
            get { lock (_lock) return _requests.Exists(request => request.Task == IndoorOptionTask.Write); }
        }

        public void Enqueue(IndoorOptionRequest request)
        {
            lock (_lock)
            {
                int index = _requests.FindIndex(waiting => waiting.Priority < request.Priority);
                _requests.Insert(index < 0 ? _requests.Count : index, request);
            }
        }

        /// <summary>
        /// Takes the first request; it becomes the one on request.
        /// </summary>
        public IndoorOptionRequest Dequeue()
        {
            lock (_lock)
            {
                _itemOnRequest = _requests[0];
                _requests.RemoveAt(0);
                return _itemOnRequest;
            }
        }

        public void ClearItemOnRequest()
        {
            lock (_lock) _itemOnRequest = null;
        }
    }
}
