// Stands in for Best HTTP's BestHTTP.HTTPRequestStates: where a request is in its life.
namespace BestHTTP
{
    public enum HTTPRequestStates
    {
        // Made, not sent yet.
        Initial,
        // Sent, waiting for its turn.
        Queued,
        // Being sent or received (streamed fragments are handed over in this state).
        Processing,
        // A response came, whatever its status code.
        Finished,
        // No response: see HTTPRequest.Exception.
        Error,
        // Stopped by Abort().
        Aborted,
        // The server could not be reached in time (this stand-in reports every timeout as TimedOut).
        ConnectionTimedOut,
        // The request did not finish in Timeout.
        TimedOut
    }
}
