/*
 * UnityEvent that hands an Exception to each subscribed listener.
 */
using System;
using UnityEngine.Events;

namespace SmashPlayer.Src.Core
{
	public class ErrorOccurredEvent : UnityEvent<Exception>
	{
		
	}
}
