/*
 * Manages pen drawing over presentation pages. A lazily created singleton maps each (file, page)
 * pair to a numbered drawing board held by VLSurfacePaintMgr. It creates, switches, shows, hides
 * and clears those boards as file and page events arrive. Board numbers come from a counter plus a
 * free list, so indices released by removed pages or closed files are handed out again before new
 * ones. File-manager handlers are attached on transitions to any non-Edit state, and entering Edit
 * releases the boards. Brush color, width, paint and erase requests are forwarded to
 * VLSurfacePaintMgr with matching events, mostly only while the "Brush" UI item is active.
 */
using HTTPClient;
using PriviZo.PPTFile;
using Newtonsoft.Json.Linq;
using PriviZo.PPTPage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using CYBEVIO.VREditor.Paint;
using VLPaint.PelmeNo;
using VLPaint3D.VectorLine2D;

namespace SylaTec
{
	public class PainterManager
	{
		/// <summary>
		/// Double-checked locking: the outer null test skips the lock once the instance exists, and
		/// the inner test stops two threads that both saw null from each building one.
		/// </summary>
		public static PainterManager Instance
		{
			get
			{
				if (instance == null)
				{
					lock (locker)
					{
						if (instance == null)
						{
							instance = new PainterManager();
						}
					}
				}

				return instance;
			}
		}

		public BrushColorType CurrentBrushColorType
		{
			get { return currentBrushColorType; }
			private set { currentBrushColorType = value; }
		}

		public BrushWidthType CurrentBrushWidthType
		{
			get { return currentBrushWidthType; }
			private set { currentBrushWidthType = value; }
		}

		/// <summary>
		/// Handlers are stored in the WeakEvent field, not in a plain delegate, and every Raise
		/// call in this class goes through that field.
		/// </summary>
		public event EventHandler<PainterStateChangedEventArgs> OnPainterStateChanged
		{
			add { this.onPainterStateChanged.Add(value); }
			remove { this.onPainterStateChanged.Remove(value); }
		}

		public event EventHandler<System.EventArgs> OnSetMouseArrow
		{
			add { this.onSetMouseArrow.Add(value); }
			remove { this.onSetMouseArrow.Remove(value); }
		}

		public event EventHandler<BrushColorChangedEventArgs> OnBrushColorChanged
		{
			add { this.onBrushColorChanged.Add(value); }
			remove { this.onBrushColorChanged.Remove(value); }
		}

		public event EventHandler<BrushWidthChangedEventArgs> OnBrushWidthChanged
		{
			add { this.onBrushWidthChanged.Add(value); }
			remove { this.onBrushWidthChanged.Remove(value); }
		}

		public event EventHandler<BrushEarseChangedEventArgs> OnBrushEarseChanged
		{
			add { this.onBrushEarseChanged.Add(value); }
			remove { this.onBrushEarseChanged.Remove(value); }
		}

		public event EventHandler<BrushPaintChangedEventArgs> OnBrushPaintChanged
		{
			add { this.onBrushPaintChanged.Add(value); }
			remove { this.onBrushPaintChanged.Remove(value); }
		}

		private GameObject mainCanvas;

		private Canvas canvas;

		private bool isInit = false;

		private static object locker = new object();

		private static PainterManager instance = null;

		/// <summary>
		/// These are the starting brush settings. SetBrushColor and SetBrushWidth return early on
		/// an unchanged value, so picking these defaults again raises no event.
		/// </summary>
		private BrushColorType currentBrushColorType = BrushColorType.Color_C00000;

		private BrushWidthType currentBrushWidthType = BrushWidthType.Normal;

		private string tempCacheDirectory = string.Empty;

		//记录打开的页面附带的画板信息
		private Dictionary<FileInstance, PageDrawingBoardInfo> dicPageDrawingBoardInfos =
			new Dictionary<FileInstance, PageDrawingBoardInfo>();

		//当前最大的画板序号
		private int curMaxDrawingBoardIndex = 0;

		//记录闲置的画板序号
		private List<int> listUnuseDrawingBoardIndex = new List<int>();

		private ND3DPPTCommon.WeakEvent<EventHandler<PainterStateChangedEventArgs>> onPainterStateChanged
			= new ND3DPPTCommon.WeakEvent<EventHandler<PainterStateChangedEventArgs>>();

		private ND3DPPTCommon.WeakEvent<EventHandler<System.EventArgs>> onSetMouseArrow
			= new ND3DPPTCommon.WeakEvent<EventHandler<System.EventArgs>>();

		private ND3DPPTCommon.WeakEvent<EventHandler<BrushColorChangedEventArgs>> onBrushColorChanged
			= new ND3DPPTCommon.WeakEvent<EventHandler<BrushColorChangedEventArgs>>();

		private ND3DPPTCommon.WeakEvent<EventHandler<BrushWidthChangedEventArgs>> onBrushWidthChanged
			= new ND3DPPTCommon.WeakEvent<EventHandler<BrushWidthChangedEventArgs>>();

		private ND3DPPTCommon.WeakEvent<EventHandler<BrushEarseChangedEventArgs>> onBrushEarseChanged
			= new ND3DPPTCommon.WeakEvent<EventHandler<BrushEarseChangedEventArgs>>();

		private ND3DPPTCommon.WeakEvent<EventHandler<BrushPaintChangedEventArgs>> onBrushPaintChanged
			= new ND3DPPTCommon.WeakEvent<EventHandler<BrushPaintChangedEventArgs>>();

		/// <summary>
		/// Subscribing here ties the wiring of file events to state transitions from the first read
		/// of Instance onward.
		/// </summary>
		private PainterManager()
		{
			PPTStateManager.Instance.OnBeforeStateTransition += Instance_OnBeforeStateTransition;
		}

		/// <summary>
		/// Stores the directory and looks up the MainCanvas-tagged object once. The first call that
		/// finds a canvas initializes the paint manager, resets the SurfacePanels transform, drops
		/// any existing boards and hooks the input callbacks. Because of isInit, later calls only
		/// update the directory.
		/// </summary>
		public void Init(string tempDirectory)
		{
			tempCacheDirectory = tempDirectory;
			if (mainCanvas == null)
			{
				mainCanvas = GameObject.FindWithTag("MainCanvas");
				canvas = mainCanvas.GetComponent<Canvas>();
			}

			if (canvas != null)
			{
				if (!isInit)
				{
					VLSurfacePaintMgr.Instance.Init(canvas);


					GameObject surfacePanel = GameObject.Find("SurfacePanels");
					if (surfacePanel != null)
					{
						surfacePanel.transform.localPosition = Vector3.zero;
						surfacePanel.transform.localScale = Vector3.one;
					}

					//加载之前先把旧的画板全清除掉
					VLSurfacePaintMgr.Instance.ClearAllBoards();

					Init();

					isInit = true;
				}
			}
		}

		/// <summary>
		/// Stops erase and paint, removes every board and forgets all page-to-board mappings, and
		/// resets numbering so the next board gets index 0. Nothing is cleared while the Brush item
		/// is inactive, and errors are logged rather than thrown.
		/// </summary>
		public void Release()
		{
			try
			{
				if (ModuleUIManager.Instance.IsItemActive("Brush"))
				{
					VLSurfacePaintMgr.Instance.StopErase();
					VLSurfacePaintMgr.Instance.StopPaint();
					VLSurfacePaintMgr.Instance.ClearAllBoards();

					dicPageDrawingBoardInfos.Clear();
					curMaxDrawingBoardIndex = 0;
					listUnuseDrawingBoardIndex.Clear();
				}
			}
			catch (Exception e)
			{
				LogHelper.LogError(e);
			}
		}

		/// <summary>
		/// Runs before each state change. A move into Edit releases the boards and detaches the
		/// file handlers, and any other target attaches them.
		/// </summary>
		private void Instance_OnBeforeStateTransition(System.Object sender, StateBeforeTransitionEventArgs e)
		{
			if (e.TargetState == FSMStateEnum.Edit)
			{
				Release();

				//取消订阅文件关闭、页面移动、页面删除等和文件管理关联的事件
				GalroRo.FileManager.Instance.OnFileSwitchStart -= Instance_OnFileSwitchStart;
				GalroRo.FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
				GalroRo.FileManager.Instance.OnFileCloseStart -= Instance_OnFileCloseStart;
				GalroRo.FileManager.Instance.OnSwitchPageStart -= Instance_OnSwitchPageStart;
				GalroRo.FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;
				GalroRo.FileManager.Instance.OnPageRemoved -= Instance_OnPageRemoved;
				GalroRo.FileManager.Instance.OnPageMoved -= Instance_OnPageMoved;
			}
			else
			{
				//订阅文件切换完成、文件关闭、页面移动、页面删除等和文件管理关联的事件
				GalroRo.FileManager.Instance.OnFileSwitchStart += Instance_OnFileSwitchStart;
				GalroRo.FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
				GalroRo.FileManager.Instance.OnFileCloseStart += Instance_OnFileCloseStart;
				GalroRo.FileManager.Instance.OnSwitchPageStart += Instance_OnSwitchPageStart;
				GalroRo.FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;
				GalroRo.FileManager.Instance.OnPageRemoved += Instance_OnPageRemoved;
				GalroRo.FileManager.Instance.OnPageMoved += Instance_OnPageMoved;
			}
		}

		private void Instance_OnFileSwitchStart(System.Object sender, GalroRo.FileSwitchEventArgs e)
		{

		}

		private void Instance_OnFileSwitchCompeleted(System.Object sender, GalroRo.FileSwitchEventArgs e)
		{
			//打开文件成功之后设置绘制画面
			if (e.CurrentFile != null && e.CurrentFile.CurrentPage != null)
			{
				// Pages that were never painted give -1, so the active board is left unchanged for
				// them.
				int index = GetPageDrawingBoard(e.CurrentFile, e.CurrentFile.CurrentPage);
				if (index >= 0)
				{
					VLSurfacePaintMgr.Instance.ChangeDrawingBoard(index);
				}
			}

			//假如之前切换之前是处于绘画状态，这里要重置画板
			if (VLSurfacePaintMgr.Instance.IsPainting && e.CurrentFile != null)
			{
				// StartPaint repeats the board lookup or creation for the newly shown page and
				// reapplies the current color and width.
				StartPaint(e.CurrentFile, e.CurrentFile.CurrentPage);
			}
		}

		/// <summary>
		/// Handles a file being closed. For each page index, the page's board is made current so
		/// DestroyAllLines wipes its strokes, then the mapping is dropped and the index goes to the
		/// free list.
		/// </summary>
		private void Instance_OnFileCloseStart(System.Object sender, GalroRo.FileCloseEventArgs e)
		{
			//关闭文件后销毁画板信息
			if (e.File != null && e.File.PageCount > 0)
			{
				for (int index = 0; index < e.File.PageCount; index++)
				{
					PageInstance pageIns = GalroRo.FileManager.Instance.GetPage(e.File, index);
					int curBoardIndex = GetPageDrawingBoard(e.File, pageIns);
					if (curBoardIndex >= 0)
					{
						//销毁当前画板的笔迹信息
						VLSurfacePaintMgr.Instance.ChangeDrawingBoard(curBoardIndex);
						VLSurfacePaintMgr.Instance.DestroyAllLines();
					}
					// This runs even for pages without a board and does nothing for them. Once the
					// file's last mapping is gone, the file entry is removed as well.
					RemovePageDrawingBoard(e.File, pageIns);
				}
			}
		}

		private void Instance_OnPageRemoved(System.Object sender, GalroRo.PageRemoveEventArgs e)
		{
			//页面删除后，移除所有画板上的笔迹
			if (e.Pages != null && e.Pages.Count > 0)
			{
				bool isCurrentFile = false;
				for (int i = 0; i < e.Pages.Count; i++)
				{
					int curBoardIndex = GetPageDrawingBoard(e.File, e.Pages[i]);
					if (curBoardIndex >= 0)
					{
						// The flag is set whenever any removed page had a board, not by comparing
						// against the current file.
						isCurrentFile = true;
						//销毁当前画板的笔迹信息
						VLSurfacePaintMgr.Instance.ChangeDrawingBoard(curBoardIndex);
						VLSurfacePaintMgr.Instance.DestroyAllLines();
					}
					RemovePageDrawingBoard(e.File, e.Pages[i]);
				}

				// Clearing strokes moved the active board to the removed page's board, so the
				// current page's board is made active again.
				if (isCurrentFile)
				{
					if (GalroRo.FileManager.Instance.CurrentFile != null
						&& GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
					{
						int index = GetPageDrawingBoard(GalroRo.FileManager.Instance.CurrentFile,
							GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
						if (index >= 0)
						{
							VLSurfacePaintMgr.Instance.ChangeDrawingBoard(index);
						}
					}
				}
			}
		}

		/// <summary>
		/// Hides the board of the page being left (LastIndex) so it does not show over the incoming
		/// page during the transition.
		/// </summary>
		private void Instance_OnSwitchPageStart(object sender, GalroRo.PageSwitchEventArgs e)
		{
			//页面切换时禁用掉不是当前展示页面的画板，避免新页面在动态效果中发生错乱
			PageInstance pageIns = GalroRo.FileManager.Instance.GetPage(e.File, e.LastIndex);
			if (e.File != null && pageIns != null)
			{
				int index = GetPageDrawingBoard(e.File, pageIns);
				if (index >= 0)
				{
					GameObject drawingBoard = VLSurfacePaintMgr.Instance.GetDrawingBoard(index);
					if (drawingBoard != null)
					{
						drawingBoard.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Shows and activates the board of the arriving page (CurrentIndex). A page without a
		/// board causes no change here.
		/// </summary>
		private void Instance_OnSwitchPage(object sender, GalroRo.PageSwitchEventArgs e)
		{
			//页面切换完成之后启用当前页面的画板，同时更换画板
			PageInstance pageIns = GalroRo.FileManager.Instance.GetPage(e.File, e.CurrentIndex);
			if (e.File != null && pageIns != null)
			{
				int index = GetPageDrawingBoard(e.File, pageIns);
				if (index >= 0)
				{
					GameObject drawingBoard = VLSurfacePaintMgr.Instance.GetDrawingBoard(index);
					if (drawingBoard != null)
					{
						drawingBoard.SetActive(true);
					}
					VLSurfacePaintMgr.Instance.ChangeDrawingBoard(index);
				}
			}

			//假如之前切换之前是处于绘画状态，这里要重置画板
			if (VLSurfacePaintMgr.Instance.IsPainting && e.File != null)
			{
				StartPaint(e.File, e.File.CurrentPage);
			}
		}

		private void Instance_OnPageMoved(System.Object sender, GalroRo.PageMoveEventArgs e)
		{
			//页面移动之后应该没有什么影响，不做处理
		}

		/// <summary>
		/// Returns to the plain pointer: both tools are stopped, then listeners get the arrow event
		/// followed by a painter state with IsOn false.
		/// </summary>
		public void ShowMouseArrow()
		{
			if (ModuleUIManager.Instance.IsItemActive("Brush"))
			{
				VLSurfacePaintMgr.Instance.StopPaint();
				VLSurfacePaintMgr.Instance.StopErase();

				onSetMouseArrow.Raise(this, System.EventArgs.Empty);

				PainterStateChangedEventArgs arg = new PainterStateChangedEventArgs();
				arg.IsOn = false;
				onPainterStateChanged.Raise(this, arg);
			}
		}

		/// <summary>
		/// Routes each GarraTec input query to UnityEngine.Input. Handlers are added with +=, and
		/// the isInit guard in Init(string) keeps this method to a single run.
		/// </summary>
		private void Init()
		{
			GarraTec.anyKeyCallBack += () => { return Input.anyKey; };
			GarraTec.getJoystickNames += () => { return Input.GetJoystickNames(); };
			GarraTec.resetInputAxes += () => { Input.ResetInputAxes(); };
			// Button numbers 0, 1 and 2 map to Mouse0, Mouse1 and Mouse2. Any other number stays
			// KeyCode.None and yields false. The two handlers below use the same mapping with
			// GetKeyDown and GetKey.
			GarraTec.getMouseButtonUp += (value) =>
			{
				KeyCode keyCode = KeyCode.None;
				switch (value)
				{
					case 0:
						keyCode = KeyCode.Mouse0;
						break;
					case 1:
						keyCode = KeyCode.Mouse1;
						break;
					case 2:
						keyCode = KeyCode.Mouse2;
						break;
				}
				if (keyCode != KeyCode.None)
				{
					return Input.GetKeyUp(keyCode);
				}
				return false;
			};
			GarraTec.getMouseButtonDown += (value) =>
			{
				KeyCode keyCode = KeyCode.None;
				switch (value)
				{
					case 0:
						keyCode = KeyCode.Mouse0;
						break;
					case 1:
						keyCode = KeyCode.Mouse1;
						break;
					case 2:
						keyCode = KeyCode.Mouse2;
						break;
				}

				if (keyCode != KeyCode.None)
				{
					return Input.GetKeyDown(keyCode);
				}
				return false;
			};
			GarraTec.getMouseButton += (value) =>
			{
				KeyCode keyCode = KeyCode.None;
				switch (value)
				{
					case 0:
						keyCode = KeyCode.Mouse0;
						break;
					case 1:
						keyCode = KeyCode.Mouse1;
						break;
					case 2:
						keyCode = KeyCode.Mouse2;
						break;
				}
				if (keyCode != KeyCode.None)
				{
					return Input.GetKey(keyCode);
				}
				return false;
			};
			GarraTec.anyKeyDownCallBack += () => { return Input.anyKeyDown; };
			GarraTec.setCompositionCursorPos += (value) => { Input.compositionCursorPos = value; };
			// This one is assigned with = rather than added, so it replaces any earlier handler.
			GarraTec.mousePositionCallBack = () =>
			{
				var mousePos = Input.mousePosition;
				return mousePos;
			};
			GarraTec.compositionStringCallBack += () =>
			{
				return Input.compositionString;
			};
			GarraTec.inputStringCallBack += () =>
			{
				return Input.inputString;
			};
			GarraTec.getCompositionCursorPos += () =>
			{
				return Input.compositionCursorPos;
			};
			GarraTec.touchCountCallBack += () =>
			{
				return Input.touchCount;
			};
			GarraTec.mousePresentCallBack += () =>
			{
				return Input.mousePresent;
			};
			GarraTec.touchSupportedCallBack += () =>
			{
				return Input.touchSupported;
			};
			GarraTec.getMultiTouchEnabledCallBack += () =>
			{
				return Input.multiTouchEnabled;
			};
			GarraTec.setMultiTouchEnabledCallBack += (value) =>
			{
				Input.multiTouchEnabled = value;
			};
			// EventSystem.current must be set when this is queried, or the call throws.
			GarraTec.isPointerOverUI += () =>
			{
				return EventSystem.current.IsPointerOverGameObject();
			};
		}

		/// <summary>
		/// Does nothing unless Brush is active and both arguments are non-null. An existing board
		/// for the page is reused. Otherwise an index comes from the free list first and the
		/// counter second, and a board is created, given a transparent background and mapped to the
		/// page. Example: with counter 2 and free list [0] the page gets board 0, the list empties
		/// and the counter stays 2. With an empty list it gets board 2 and the counter becomes 3.
		/// </summary>
		public void StartPaint(PriviZo.PPTFile.FileInstance file, PriviZo.PPTPage.PageInstance page)
		{
			if (ModuleUIManager.Instance.IsItemActive("Brush"))
			{
				if (file != null && page != null)
				{
					try
					{
						int index = GetPageDrawingBoard(file, page);
						if (index >= 0)
						{
							VLSurfacePaintMgr.Instance.ChangeDrawingBoard(index);
						}
						else
						{
							bool isReuse = false;
							int drawingBoardIndex = curMaxDrawingBoardIndex;
							if (listUnuseDrawingBoardIndex.Count > 0)
							{
								drawingBoardIndex = listUnuseDrawingBoardIndex[0];
								isReuse = true;
							}

							bool isSuccess = VLSurfacePaintMgr.Instance.CreateDrawingBoard(drawingBoardIndex, false);
							if (isSuccess)
							{
								GameObject drawingBoard = VLSurfacePaintMgr.Instance.GetDrawingBoard(drawingBoardIndex);
								if (drawingBoard != null)
								{
									//默认设置背景为0，0，0，0
									SurfaceDrawLine drawLineCom = drawingBoard.GetComponent<SurfaceDrawLine>();
									if (drawLineCom != null)
									{
										drawLineCom.SetBackgroundColor(new Color(0, 0, 0, 0));
									}
								}
								SetPageDrawingBoard(file, page, drawingBoardIndex);

								// Only a fresh index advances the counter. A reused index is taken
								// off the free list so it cannot be handed out twice.
								if (!isReuse)
								{
									curMaxDrawingBoardIndex = curMaxDrawingBoardIndex + 1;
								}
								else
								{
									listUnuseDrawingBoardIndex.Remove(drawingBoardIndex);
								}
							}
							else
							{
								LogHelper.Log(string.Format("CreateDrawingBoard fail"), LogHelper.LogType.Error);
							}
						}

						//更新画笔颜色
						Color brushColor = GetBrushColor(this.CurrentBrushColorType);
						VLSurfacePaintMgr.Instance.SetToolColor(brushColor);
						float brushWidth = GetBrushWidth(currentBrushWidthType);
						VLSurfacePaintMgr.Instance.SetToolWidth(brushWidth);
						VLSurfacePaintMgr.Instance.StartPaint();

						// Listeners receive the general painter state first, then the
						// paint-specific flag.
						PainterStateChangedEventArgs arg = new PainterStateChangedEventArgs();
						arg.IsOn = true;
						onPainterStateChanged.Raise(this, arg);

						BrushPaintChangedEventArgs paintArg = new BrushPaintChangedEventArgs();
						paintArg.IsOn = true;
						onBrushPaintChanged.Raise(this, paintArg);
					}
					catch (Exception e)
					{
						LogHelper.LogError(e);
					}
				}
			}
		}

		/// <summary>
		/// The event order is the reverse of StartPaint: the paint flag goes off first, then the
		/// painter state. Boards and mappings are kept.
		/// </summary>
		public void StopPaint()
		{
			if (ModuleUIManager.Instance.IsItemActive("Brush"))
			{
				VLSurfacePaintMgr.Instance.StopPaint();

				BrushPaintChangedEventArgs paintArg = new BrushPaintChangedEventArgs();
				paintArg.IsOn = false;
				onBrushPaintChanged.Raise(this, paintArg);

				PainterStateChangedEventArgs arg = new PainterStateChangedEventArgs();
				arg.IsOn = false;
				onPainterStateChanged.Raise(this, arg);
			}
		}

		/// <summary>
		/// No board is looked up or created here, so the manager's current board selection is left
		/// as it is.
		/// </summary>
		public void StartErase()
		{
			if (ModuleUIManager.Instance.IsItemActive("Brush"))
			{
				VLSurfacePaintMgr.Instance.StartErase();

				PainterStateChangedEventArgs arg = new PainterStateChangedEventArgs();
				arg.IsOn = true;
				onPainterStateChanged.Raise(this, arg);

				BrushEarseChangedEventArgs eraseArg = new BrushEarseChangedEventArgs();
				eraseArg.IsOn = true;
				onBrushEarseChanged.Raise(this, eraseArg);
			}
		}

		public void StopErase()
		{
			if (ModuleUIManager.Instance.IsItemActive("Brush"))
			{
				VLSurfacePaintMgr.Instance.StopErase();

				BrushEarseChangedEventArgs eraseArg = new BrushEarseChangedEventArgs();
				eraseArg.IsOn = false;
				onBrushEarseChanged.Raise(this, eraseArg);

				PainterStateChangedEventArgs arg = new PainterStateChangedEventArgs();
				arg.IsOn = false;
				onPainterStateChanged.Raise(this, arg);
			}
		}

		/// <summary>
		/// An equal value returns early with no tool update and no event. Otherwise the tool color
		/// is updated even while not painting, and listeners get the new type.
		/// </summary>
		public void SetBrushColor(BrushColorType colorType)
		{
			if (this.CurrentBrushColorType != colorType)
			{
				CurrentBrushColorType = colorType;

				Color color = GetBrushColor(colorType);
				VLSurfacePaintMgr.Instance.SetToolColor(color);

				BrushColorChangedEventArgs argv = new BrushColorChangedEventArgs();
				argv.BrushColorType = colorType;
				onBrushColorChanged.Raise(this, argv);
			}
		}

		/// <summary>
		/// Maps each listed type to RGB channels divided by 255, with alpha 1. For example,
		/// Color_C00000 gives (192/255, 0, 0), about (0.753, 0, 0). Any type not listed falls back
		/// to black.
		/// </summary>
		public Color GetBrushColor(BrushColorType colorType)
		{
			Color color = Color.black;
			switch (colorType)
			{
				case BrushColorType.Color_000000:
					color = new Color(0 / 255f, 0 / 255f, 0 / 255f);
					break;
				case BrushColorType.Color_002060:
					color = new Color(0 / 255f, 32 / 255f, 96 / 255f);
					break;
				case BrushColorType.Color_00B0F0:
					color = new Color(0 / 255f, 176 / 255f, 240 / 255f);
					break;
				case BrushColorType.Color_235EE0:
					color = new Color(35 / 255f, 94 / 255f, 224 / 255f);
					break;
				case BrushColorType.Color_35CC0B:
					color = new Color(53 / 255f, 204 / 255f, 11 / 255f);
					break;
				case BrushColorType.Color_7030A0:
					color = new Color(112 / 255f, 48 / 255f, 160 / 255f);
					break;
				case BrushColorType.Color_92D050:
					color = new Color(146 / 255f, 208 / 255f, 80 / 255f);
					break;
				case BrushColorType.Color_C00000:
					color = new Color(192 / 255f, 0 / 255f, 0 / 255f);
					break;
				case BrushColorType.Color_EA3744:
					color = new Color(234 / 255f, 55 / 255f, 68 / 255f);
					break;
				case BrushColorType.Color_F6EF1B:
					color = new Color(246 / 255f, 239 / 255f, 27 / 255f);
					break;
				case BrushColorType.Color_FFC000:
					color = new Color(255 / 255f, 192 / 255f, 0 / 255f);
					break;
				case BrushColorType.Color_FFFFFF:
					color = new Color(255 / 255f, 255 / 255f, 255 / 255f);
					break;
			}

			return color;
		}

		/// <summary>
		/// Returns the second piece of the enum name split on underscores. For example,
		/// Color_C00000 splits into Color and C00000 and gives C00000. A name without an underscore
		/// yields an empty string.
		/// </summary>
		public string GetBrushColorString(BrushColorType colorType)
		{
			string str = string.Empty;
			string[] strArr = colorType.ToString().Split(new string[] { "_" }, StringSplitOptions.None);
			if (strArr != null && strArr.Length > 1)
			{
				str = strArr[1];
			}

			return str;
		}

		/// <summary>
		/// Follows the same pattern as SetBrushColor: an unchanged value does nothing, otherwise
		/// the tool width is updated and the event is raised.
		/// </summary>
		public void SetBrushWidth(BrushWidthType brushWidthType)
		{
			if (this.currentBrushWidthType != brushWidthType)
			{
				currentBrushWidthType = brushWidthType;
				float brushSize = GetBrushWidth(brushWidthType);
				VLSurfacePaintMgr.Instance.SetToolWidth(brushSize);

				BrushWidthChangedEventArgs argv = new BrushWidthChangedEventArgs();
				argv.BrushWidthType = brushWidthType;
				onBrushWidthChanged.Raise(this, argv);
			}
		}

		/// <summary>
		/// Small gives 1, Normal gives 5 and Big gives 10. Any other value keeps the default of 5.
		/// </summary>
		public float GetBrushWidth(BrushWidthType brushWidthType)
		{
			float brushWidth = 5f;

			switch (brushWidthType)
			{
				case BrushWidthType.Small:
					brushWidth = 1f;
					break;
				case BrushWidthType.Normal:
					brushWidth = 5f;
					break;
				case BrushWidthType.Big:
					brushWidth = 10f;
					break;
			}

			return brushWidth;
		}

		public void ClearInkMark()
		{
			// Calls DestroyAllLines directly, without ChangeDrawingBoard first, and leaves page
			// mappings and indices untouched.
			VLSurfacePaintMgr.Instance.DestroyAllLines();
		}

		/// <summary>
		/// Returns -1 for null arguments, a file that was never painted, or a null info entry.
		/// Otherwise the answer comes from that file's PageDrawingBoardInfo, and callers treat only
		/// values of 0 or more as board indices.
		/// </summary>
		private int GetPageDrawingBoard(PriviZo.PPTFile.FileInstance file, PriviZo.PPTPage.PageInstance page)
		{
			int index = -1;
			if (file != null && page != null)
			{
				if (dicPageDrawingBoardInfos.ContainsKey(file))
				{
					if (dicPageDrawingBoardInfos[file] != null)
					{
						index = dicPageDrawingBoardInfos[file].GetPageDrawingBoard(page);
					}
				}
			}

			return index;
		}

		/// <summary>
		/// Creates the file's info entry on first use. Null arguments and negative indices are
		/// ignored.
		/// </summary>
		private void SetPageDrawingBoard(PriviZo.PPTFile.FileInstance file, PriviZo.PPTPage.PageInstance page, int index)
		{
			if (file != null && page != null && index >= 0)
			{
				if (!dicPageDrawingBoardInfos.ContainsKey(file))
				{
					dicPageDrawingBoardInfos.Add(file, new PageDrawingBoardInfo());
				}

				dicPageDrawingBoardInfos[file].SetPageDrawingBoard(page, index);
			}
		}

		/// <summary>
		/// Releases every index the file holds into the free list, skipping duplicates, then drops
		/// the file entry. Strokes on those boards are not cleared here.
		/// </summary>
		private void RemovePageDrawingBoard(PriviZo.PPTFile.FileInstance file)
		{
			if (file != null)
			{
				if (dicPageDrawingBoardInfos.ContainsKey(file))
				{
					List<int> listIndex = dicPageDrawingBoardInfos[file].GetPageDrawingBoards();
					if (listIndex != null && listIndex.Count > 0)
					{
						for (int i = 0; i < listIndex.Count; i++)
						{
							if (!listUnuseDrawingBoardIndex.Contains(listIndex[i]))
							{
								listUnuseDrawingBoardIndex.Add(listIndex[i]);
							}
						}
					}
					dicPageDrawingBoardInfos.Remove(file);
				}
			}
		}

		/// <summary>
		/// Frees the page's index if it had one, with Contains preventing duplicates in the free
		/// list. The file entry is dropped once it maps no pages, so later lookups for that file
		/// return -1.
		/// </summary>
		private void RemovePageDrawingBoard(PriviZo.PPTFile.FileInstance file, PriviZo.PPTPage.PageInstance page)
		{
			if (file != null && page != null)
			{
				if (dicPageDrawingBoardInfos.ContainsKey(file))
				{
					int index = dicPageDrawingBoardInfos[file].RemovePageDrawingBoard(page);
					if (index >= 0)
					{
						if (!listUnuseDrawingBoardIndex.Contains(index))
						{
							listUnuseDrawingBoardIndex.Add(index);
						}
					}

					int count = dicPageDrawingBoardInfos[file].GetPageDrawingBoardCount();
					if (count <= 0)
					{
						dicPageDrawingBoardInfos.Remove(file);
					}
				}
			}
		}
	}
}
