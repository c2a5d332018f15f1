// Stands in for Best HTTP's BestHTTP.OnRequestFinishedDelegate: the callback of a request, called on the main
// thread; response is null when none came.
namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
}
