/*
 * Defines an exception type with an optional message, built directly on System.Exception with no
 * extra state.
 */
using UnityEngine;
using System.Xml.Serialization;
using UnityEngine.UI;
using CommonUtility;

namespace HDAvatarEditer
{
    public class NullAssetsException : System.Exception
    {
        public NullAssetsException(string message)
            : base(message)
        { }

        public NullAssetsException()
            : base()
        { }
    }
}
