// Stands in for Best HTTP's BestHTTP.OnUploadProgressDelegate: how much of a request's body is sent.
namespace BestHTTP
{
    public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);
}
