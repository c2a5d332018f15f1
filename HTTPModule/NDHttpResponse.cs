using BestHTTP;

namespace HTTPModule
{
    /// <summary>
    /// The answer to an NDHttpRequest: status and body (none for a download, whose body went to its file).
    /// </summary>
    public class NDHttpResponse
    {
        private readonly HTTPResponse answer;

        internal NDHttpResponse(HTTPResponse answer)
        {
            this.answer = answer;
        }

        public int StatusCode
        {
            get { return answer.StatusCode; }
        }

        public string Message
        {
            get { return answer.Message; }
        }

        public bool IsSuccess
        {
            get { return answer.IsSuccess; }
        }

        public byte[] Data
        {
            get { return answer.Data; }
        }

        public string DataAsText
        {
            get { return answer.DataAsText; }
        }
    }
}
