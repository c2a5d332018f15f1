/*
 * Wraps an exception raised while loading media, with operationID recording which operation it
 * came from. The message is empty, so details come from InnerException.
 */
using System;

#pragma warning disable 219
namespace SmashPlayer.Src.Core.Exceptions
{
    public class LoadMediaException : Exception
    {
        public int operationID { get; set; }

        public LoadMediaException(int operationID, Exception innerException)
            : base(string.Empty, innerException)
        {
            this.operationID = operationID;
        }
    }
}
#pragma warning restore 219
