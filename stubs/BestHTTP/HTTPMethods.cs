// Stands in for Best HTTP's BestHTTP.HTTPMethods: the HTTP method of a request.
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post,
        Put,
        Delete
    }
}
