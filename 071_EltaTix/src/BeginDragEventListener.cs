using System;
using BasicOperation;
using GalroRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace EltaTix
{
	/// <summary>
	/// 拖拽开始事件
	/// </summary>
	public class BeginDragEventListener : UIBehaviour, IBeginDragHandler
	{
		/// <summary>
		/// 拖拽开始事件
		/// </summary>
		[Serializable]
		public class BeginDragEvent : UnityEvent<PointerEventData>{}
		
		/// <summary>
		/// 拖拽开始事件
		/// </summary>
		[FormerlySerializedAs("onBeginDrag")]
		[SerializeField] private BeginDragEvent _onBeginDrag = new BeginDragEvent();

		/// <summary>
		/// 获取/设置拖拽开始事件
		/// </summary>
		public BeginDragEvent onBeginDrag {
			get => _onBeginDrag;
			// Assigning a new event swaps out the whole instance, so listeners added through
			// AddListener on the old one no longer fire.
			set => _onBeginDrag = value;
		}
		
		/// <summary>
		/// 开始拖拽事件
		/// </summary>
		/// <param name="eventData">事件携带数据</param>
		public void OnBeginDrag(PointerEventData eventData)
		{
			// Every registered listener receives the same PointerEventData instance that the
			// EventSystem passed in.
			_onBeginDrag.Invoke(eventData);
		}
		
		/// <summary>
		/// 添加拖拽开始监听
		/// </summary>
		/// <param name="action">监听动作</param>
		public void AddListener(UnityEngine.Events.UnityAction<PointerEventData> action)
		{
			_onBeginDrag.AddListener(action);
		}

		/// <summary>
		/// 移除拖拽开始监听
		/// </summary>
		/// <param name="action">监听动作</param>
		public void RemoveListener(UnityEngine.Events.UnityAction<PointerEventData> action)
		{
			_onBeginDrag.RemoveListener(action);
		}

		/// <summary>
		/// 获取BeginDragEventListener组件(如果没有则返回新添加的BeginDragEventListener组件)
		/// </summary>
		/// <param name="go">目标UnityEngine.GameObject对象</param>
		/// <returns>BeginDragEventListener事件</returns>
		public static BeginDragEventListener Get(GameObject go)
		{
			// A Unity UI component that receives the EventSystem's begin-drag callback and passes
			// the pointer data on to a serialized UnityEvent. Listeners can be wired in the
			// Inspector or added and removed in code. The static Get helper reuses a listener
			// component already on a GameObject, or attaches one, so callers can subscribe without
			// setting it up first.
			BeginDragEventListener listener = go.GetComponent<BeginDragEventListener>();
			// A component is added only when none is found, so repeated Get calls on one object
			// keep reusing it.
			if (listener == null) listener = go.AddComponent<BeginDragEventListener>();
			return listener;
		}
	}
}
