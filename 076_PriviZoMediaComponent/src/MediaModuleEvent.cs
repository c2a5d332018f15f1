/*
 * Gathers the media component's shared events as static fields. Parameterless UnityEvents cover
 * mode and page transitions, and typed UnityEvent subclasses carry items, values or input
 * information. Plain Action delegates cover play, pause, completion and slider callbacks. Because
 * every field is static, a listener stays registered for the life of the application unless it is
 * removed. MediaModule adds its selection handler to OnSelectedObjListChangeEvent when it is
 * constructed.
 */
using System;
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.MediaComponent
{
	public class MediaModuleEvent
	{
		/// <summary>
		/// Each UnityEvent is created up front, so Invoke can be called at any time. Invoking one
		/// that has no listeners does nothing.
		/// </summary>
		public static UnityEvent OnEnterEditEvent = new UnityEvent();

		public static UnityEvent OnExitEditEvent = new UnityEvent();

		public static UnityEvent OnEnterPlayEvent = new UnityEvent();

		public static UnityEvent OnExitPlayEvent = new UnityEvent();

		public static UnityEvent OnFileSwitchCurrentPage = new UnityEvent();

		public static UnityEvent OnPlayModelChangePage = new UnityEvent();

		public static UnityEvent OnApplicationFreeze = new UnityEvent();

		public static UnityEvent OnWinWindowBeginDragHandler = new UnityEvent();

		public static UnityEvent OnWinWindowEndDragHandler = new UnityEvent();

		public static MediaModuleEvent.OnSizeChangedUnityEvent VideoSizeChangedCompletedEvent = new MediaModuleEvent.OnSizeChangedUnityEvent();

		public static MediaModuleEvent.OnSnapShotUnityEvent OnSnapShotEvent = new MediaModuleEvent.OnSnapShotUnityEvent();

		public static MediaModuleEvent.OnAudioVolumeManualChanged AudioVolumeManualChanged = new MediaModuleEvent.OnAudioVolumeManualChanged();

		public static MediaModuleEvent.OnCustomGizmoOprateStartUnityEvent OnCustomGizmoOprateStartEvent = new MediaModuleEvent.OnCustomGizmoOprateStartUnityEvent();

		public static MediaModuleEvent.OnCustomGizmoOprateEndUnityEvent OnCustomGizmoOprateEndEvent = new MediaModuleEvent.OnCustomGizmoOprateEndUnityEvent();

		public static MediaModuleEvent.OnSelectedObjListChangeUnityEvent OnSelectedObjListChangeEvent = new MediaModuleEvent.OnSelectedObjListChangeUnityEvent();

		public static MediaModuleEvent.OnKeyBoardUnityEvent OnKeyBoardEvent = new MediaModuleEvent.OnKeyBoardUnityEvent();

		public static MediaModuleEvent.OnMouseUnityEvent OnMouseEvent = new MediaModuleEvent.OnMouseUnityEvent();

		/// <summary>
		/// The exit, exit-complete and enter events share one type but are separate instances. A
		/// listener on one does not receive the others.
		/// </summary>
		public static MediaModuleEvent.OnItemEnterExitFullScreenPlayUnityEvent OnItemExitFullScreenPlayEvent = new MediaModuleEvent.OnItemEnterExitFullScreenPlayUnityEvent();

		public static MediaModuleEvent.OnItemEnterExitFullScreenPlayUnityEvent OnItemExitFullScreenPlayCompleteEvent = new MediaModuleEvent.OnItemEnterExitFullScreenPlayUnityEvent();

		public static MediaModuleEvent.OnItemEnterExitFullScreenPlayUnityEvent OnItemEnterFullScreenPlayEvent = new MediaModuleEvent.OnItemEnterExitFullScreenPlayUnityEvent();

		public static MediaModuleEvent.OnVideoVolumeManualChanged VideoVolumeManualChanged = new MediaModuleEvent.OnVideoVolumeManualChanged();

		public static MediaModuleEvent.OnItemPlayUnityEvent OnItemPlayEvent = new MediaModuleEvent.OnItemPlayUnityEvent();

		/// <summary>
		/// These Action fields start out null, so they must be null-checked before being invoked.
		/// Assigning one with = replaces every earlier subscriber, while += adds to them.
		/// </summary>
		public static Action<ItemAudio, bool> OnPlayOrPauseAudioAction;

		public static Action<ItemVideo, bool> OnPlayOrPauseVideoAction;

		public static Action<ItemVideo, bool> OnPlayOrPauseVideoActionEx;

		public static Action<ItemVideo> OnPlayMovieCompletedEvent;

		public static Action<ItemVideo, float> OnVideoSliderDragEndAction;

		private UnityAction OnVideoCreateCompletedCallback;

		/// <summary>
		/// The nested classes give concrete, non-generic types for the generic UnityEvent
		/// signatures that the static fields above use.
		/// </summary>
		public class OnSizeChangedUnityEvent : UnityEvent<ItemVideo>
		{
		}

		public class OnSnapShotUnityEvent : UnityEvent<BaseInstance>
		{
		}

		public class OnAudioVolumeManualChanged : UnityEvent<ItemAudio, float, float>
		{
		}

		public class OnCustomGizmoOprateStartUnityEvent : UnityEvent<IEnumerable<GameObject>>
		{
		}

		public class OnCustomGizmoOprateEndUnityEvent : UnityEvent<IEnumerable<GameObject>>
		{
		}

		public class OnSelectedObjListChangeUnityEvent : UnityEvent<List<GameObject>>
		{
		}

		public class OnKeyBoardUnityEvent : UnityEvent<KeyBoardResonseInfo>
		{
		}

		public class OnMouseUnityEvent : UnityEvent<EMouseEvent, EMouseKey, MouseResonseInfo>
		{
		}

		public class OnItemEnterExitFullScreenPlayUnityEvent : UnityEvent<ItemVideo>
		{
		}

		public class OnVideoVolumeManualChanged : UnityEvent<ItemVideo, float, float>
		{
		}

		public class OnItemPlayUnityEvent : UnityEvent<ItemVideo>
		{
		}
	}
}
