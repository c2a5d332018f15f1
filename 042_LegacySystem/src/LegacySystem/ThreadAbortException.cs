/*
 * Declares an exception type that adds no members to Exception.
 */
namespace LegacySystem
{
    using System;

    public class ThreadAbortException : Exception
    {
    }
}
