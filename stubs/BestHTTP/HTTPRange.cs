// Stands in for Best HTTP's BestHTTP.HTTPRange: the Content-Range a server answered with (a resumed download).
namespace BestHTTP
{
    public sealed class HTTPRange
    {
        internal HTTPRange()
        {
        }
    }
}
