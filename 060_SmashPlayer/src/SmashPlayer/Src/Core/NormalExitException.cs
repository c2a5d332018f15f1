/*
 * Exception type for a deliberate, normal stop as opposed to a failure, with the three usual
 * constructors.
 */
using System;

namespace SmashPlayer.Src.Core
{
	public class NormalExitException : ApplicationException
	{
		public NormalExitException()
		{ }

		public NormalExitException(string message)
			: base(message)
		{ }

		public NormalExitException(string message, Exception inner)
			: base(message, inner)
		{ }
	}
}
