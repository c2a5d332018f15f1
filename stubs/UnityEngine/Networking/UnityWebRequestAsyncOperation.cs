// Stands in for Unity's UnityEngine.Networking.UnityWebRequestAsyncOperation: done, as a coroutine sees it once a frame, when its request is.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest _request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            _request = request;
        }

        internal override bool CheckDone()
        {
            m_Progress = _request.downloadProgress;
            return _request.isDone;
        }
    }
}
