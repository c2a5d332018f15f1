/*
 * Keeps a list of cursor entries, each a type with its texture, hotspot and mode, and shows the
 * one at index 0 through Unity's Cursor.SetCursor. EnqueueCursor adds an entry at the back,
 * ShowCursorRightNow puts one at the front and shows it, and RemoveCursor drops a type and moves
 * to the next entry when the front one went. Every change of the shown cursor passes through
 * ShowCursor or NoneCursor, which update the current entry and raise onCaretChange.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.FlyingText3D
{
	/// <summary>
	/// 处理光标显示状态的逻辑
	/// </summary>
	public class CursorManager : MonoBehaviour
	{

		/// <summary>
		/// Listeners get the cursor type and true when that type becomes the shown one (None after
		/// the default is restored), or false when RemoveCursor drops that type.
		/// </summary>
		private CursorType m_OnCaretChange = new CursorType(); // 当光标状态改变时

		/// <summary>
		/// 当光标状态改变时
		/// </summary>
		public CursorType onCaretChange
		{
			get
			{
				return m_OnCaretChange;
			}

			set
			{
				m_OnCaretChange = value;
			}
		} // variable onCaretChange

		/// <summary>
		/// 创建一个自定义的event参数类型
		/// </summary>
		public class CursorType : UnityEvent<PriviZo.FlyingText3D.CursorType, bool> { }

		#region Singleton
		/// <summary>
		/// Set by Awake as well as by Instance, so the CursorManager that woke last is the one
		/// Instance returns.
		/// </summary>
		private static CursorManager m_instance = null;
		/// <summary>
		/// 获取一个CursorManager类型的单例对象
		/// </summary>
		/// <value>CursorManager的单例对象</value>
		public static CursorManager Instance
		{
			get
			{
				// With no instance yet, a new GameObject gets this component; AddComponent runs
				// Awake, which stores it.
				if (m_instance == null)
				{
					GameObject gameObject = new GameObject();
					gameObject.name = "CursorManager";
					m_instance = gameObject.AddComponent<CursorManager>();
				}
				return m_instance;
			}
		}

		/// <summary>
		/// 判断CursorManager类型的单例对象是否为空
		/// </summary>
		/// <value>true表示为空，false表示不为空</value>
		public static bool InstanceIsNull
		{
			get
			{
				return m_instance == null;
			}
		}


		#endregion

		/// <summary>
		/// Index 0 is the front, the entry meant to be visible; both adding methods check for an
		/// existing entry first, so a type is held at most once.
		/// </summary>
		List<CursorData> m_listCursorData = new List<CursorData>(); // 光标数据的列表

		CursorData m_currentCursorData = new CursorData(); // 当前显示的光标数据

		private void Awake()
		{
			m_instance = this;
		}

		/// <summary>
		/// 判断特定的光标类型的光标是不是正在显示
		/// </summary>
		/// <param name="cursorType">光标的类型</param>
		/// <returns>true表示显示，false表示未显示</returns>
		public bool IsShowCursor(PriviZo.FlyingText3D.CursorType cursorType)
		{
			bool result = false;
			if (m_currentCursorData.cursorType == cursorType)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// 将一个特定的光标加入到队列中，准备显示
		/// </summary>
		/// <param name="cursorType">光标的类型</param>
		/// <param name="texture">光标的图片</param>
		/// <param name="hotspot">光标图片锚点的位置</param>
		/// <param name="cursorMode">光标模式</param>
		public void EnqueueCursor(PriviZo.FlyingText3D.CursorType cursorType, Texture2D texture, Vector2 hotspot, CursorMode cursorMode = CursorMode.Auto)
		{
			// None and a missing texture are ignored, so the list never holds an entry without a
			// texture.
			if (cursorType == PriviZo.FlyingText3D.CursorType.None || texture == null)
			{
				return;
			}
			bool isExist = false;
			for (int i = 0; i < m_listCursorData.Count; i++)
			{
				if (m_listCursorData[i].cursorType == cursorType)
				{
					isExist = true;
					break;
				}
			}
			if (!isExist)
			{
				CursorData cursorData = new CursorData();
				cursorData.cursorType = cursorType;
				cursorData.texture = texture;
				cursorData.hotspot = hotspot;
				cursorData.cursorMode = cursorMode;
				m_listCursorData.Add(cursorData);
				// Only an entry added to an empty list is shown at once; for example, enqueue A
				// then B: A shows, and B waits until RemoveCursor(A).
				if (m_listCursorData.Count == 1)
				{
					ShowCursor(cursorData);
				}
			}
		}

		/// <summary>
		/// 将一个特定的光标始终放在队列的头部，并且显示出来
		/// </summary>
		/// <param name="cursorType">光标的类型</param>
		/// <param name="texture">光标的图片</param>
		/// <param name="hotspot">光标图片锚点的位置</param>
		/// <param name="cursorMode">光标模式</param>
		public void ShowCursorRightNow(PriviZo.FlyingText3D.CursorType cursorType, Texture2D texture, Vector2 hotspot, CursorMode cursorMode = CursorMode.Auto)
		{
			if (cursorType == PriviZo.FlyingText3D.CursorType.None || texture == null)
			{
				return;
			}
			CursorData cursorData = new CursorData();
			int index = -1;
			for (int i = 0; i < m_listCursorData.Count; i++)
			{
				if (m_listCursorData[i].cursorType == cursorType)
				{
					cursorData = m_listCursorData[i];
					index = i;
					break;
				}
			}
			// An existing entry moves to the front with its stored texture, hotspot and mode; the
			// arguments of this call are not applied to it.
			if (index > -1)
			{
				m_listCursorData.RemoveAt(index);
				m_listCursorData.Insert(0, cursorData);
				ShowCursor(cursorData);
			}
			else
			{
				cursorData = new CursorData();
				cursorData.cursorType = cursorType;
				cursorData.texture = texture;
				cursorData.hotspot = hotspot;
				cursorData.cursorMode = cursorMode;
				m_listCursorData.Insert(0, cursorData);
				ShowCursor(cursorData);
			}
		}
		/// <summary>
		/// 将特定种类的光标从队列中移除，如果是第一个则显示队列中下一个光标
		/// </summary>
		/// <param name="cursorType">光标类型</param>
		public void RemoveCursor(PriviZo.FlyingText3D.CursorType cursorType)
		{
			bool adjust = false;
			// Walks backwards so RemoveAt does not shift entries not yet checked; adjust is set
			// only when the front entry is removed.
			for (int i = m_listCursorData.Count - 1; i >= 0; i--)
			{
				if (m_listCursorData[i].cursorType == cursorType)
				{
					if (i == 0)
					{
						adjust = true;
					}
					m_listCursorData.RemoveAt(i);
				}
			}

			// Raised even when no entry of this type was in the list.
			onCaretChange.Invoke(cursorType, false);

			if (adjust)
			{
				ShowNextCursor();
			}
		}

		/// <summary>
		/// 显示光标
		/// </summary>
		/// <param name="cursorData">光标的数据</param>
		public void ShowCursor(CursorData cursorData)
		{
			// With the setting off the system cursor stays as it is, yet the current entry and the
			// event still change, so IsShowCursor reports this type.
			if (Text3DSetting.UseText3DCursor)
				Cursor.SetCursor(cursorData.texture, cursorData.hotspot, cursorData.cursorMode);
			m_currentCursorData = cursorData;
				onCaretChange.Invoke(cursorData.cursorType, true);
		}

		/// <summary>
		/// 清除所有光标的显示
		/// </summary>
		public void ClearAll()
		{
			m_listCursorData.Clear();
			NoneCursor();
		}

		/// <summary>
		/// 显示队列中的下一个光标
		/// </summary>
		private void ShowNextCursor()
		{
			if (m_listCursorData.Count > 0)
			{
				CursorData cursorData = m_listCursorData[0]; // 取得队列中第一个
				// When the head matches the current type it is dropped too, and the next entry is
				// shown or, if none is left, the default cursor.
				if (m_currentCursorData.cursorType == cursorData.cursorType) // 如果队列中的光标和当前显示的一样则移除
				{
					m_listCursorData.RemoveAt(0);
					if (m_listCursorData.Count > 0)
					{
						ShowCursor(m_listCursorData[0]);
					}
					else
					{
						NoneCursor();
					}
				}
				else
				{
					ShowCursor(cursorData);
				}
			}
			else
			{
				NoneCursor();
			}
		}

		/// <summary>
		/// 恢复光标的显示
		/// </summary>
		private void NoneCursor()
		{
			// Applies the pooled default texture whatever Text3DSetting.UseText3DCursor says, and
			// reports None to listeners.
			Cursor.SetCursor(ObjectPool<Texture2D>.Get(StringDefine.CURSOR_DEFAULT), Vector2.zero, CursorMode.Auto);
			m_currentCursorData = new CursorData();
			onCaretChange.Invoke(PriviZo.FlyingText3D.CursorType.None, true);
		}
	}
}
