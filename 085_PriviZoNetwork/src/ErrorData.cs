/*
 * Holds the fields of an error reply, serializable as is; Valid treats any non-empty code as an
 * error.
 */
using System;

namespace PriviZo.Network
{
    [Serializable]
    public class ErrorData
    {
        public string code;
        public string message;
        public string request_id;
        public string host_id;
        public string server_time;
        public bool Valid()
        {
            return !string.IsNullOrEmpty(code);
        }
    }
}
