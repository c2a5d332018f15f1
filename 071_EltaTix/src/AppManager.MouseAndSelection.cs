/*
 * Handles mouse input, selection changes, keyboard focus and settings for the main app object. A
 * right-click up in edit mode opens a context menu when nothing is selected or the black screen is
 * showing. Left-click down and up find the hyperlink data of the clicked item and either pass it
 * to the hyperlink module or, in the editor, open a PDF or presentation file directly. Ctrl plus
 * scroll zooms the page, and a plain middle-button scroll changes page. Selection changes update
 * the action selection, form events in simple-player mode, and which object takes keyboard focus.
 */
using Autofac;

using BasicOperation;


using DG.Tweening;

using HyperlinkPlugin;


using LitJson;

using MultiLanguage;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

using ND3DPPTCommon;

using GalroRo;

using SylaTec;

using SymeVanPlugin;

using PriviZo.ActionComponent;
using PriviZo.Clipboard;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.Form;
using PriviZo.Form.Events;
using PriviZo.Hyperlink;
using PriviZo.MediaComponent;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using PriviZo.Statistic;

using Newtonsoft.Json;




using SmashPlayer;



using UnityEngine;
using PriviZo.InputEvent;
using UnityEngine.UI;
using System.Linq;
using EMouseKey = PriviZo.InputEvent.EMouseKey;
using MouseEventHandler = BasicOperation.MouseEventHandler;

namespace EltaTix
{
	public partial class AppManager : MonoBehaviour, IFocusable, IKeyboardResponser, IClipboardResponser
	{
		private void OnMouseRightClickUp(MouseManager.ResonseInfo eventinfo)																//鼠标右键事件Listener回调函数
		{
			// The handler does anything only in normal play mode while the state machine is in
			// Edit. Every guard below returns quietly rather than opening a menu.
			if(RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY &&
				PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
			{
				if (ScreenEffectControl.Instance.IsScreenEffectDieoutMode)
				{
					return;
				}
				//如果点击到UI层上，不做处理
				if (eventinfo.objTarget!=null && eventinfo.objTarget.layer == LayerId.UI)
				{
					return;
				}
				//如果点击到了Player物体，不做处理
				if (eventinfo.objTarget != null && eventinfo.objTarget.layer == LayerId.PlayerLayer)
				{
					return;
				}
				//如果正在运行相机动画则右键点击无效
				if (CameraController.Instance.IsRun)
				{
					return;
				}
				// Later steps read CurrentFile.CurrentPage, so the menu needs an open file with a
				// current page.
				if (FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null)
				{
					return;
				}

				// The menu opens in two cases: the black screen is showing, or nothing is
				// selected. With a selection and no black screen, this handler does nothing.
				bool isOpenContextMenu = false;

				if (ScreenEffectControl.Instance.IsBlackBackShow && !ScreenEffectControl.Instance.IsScreenEffectDieoutMode)
				{
					isOpenContextMenu = true;
				}

				var items = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
				if (items == null || items.Count == 0)
				{
					isOpenContextMenu = true;
				}
				if (isOpenContextMenu)
				{
					// The foreground preview state is checked so that no menu opens while a
					// foreground preview is showing.
					var foregroundPreviewManager = DependencyInjection.Container.Resolve<ForegroundPreviewManager>();

					if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit && !foregroundPreviewManager.PreviewState)
					{
						DlgContextMenu menu = UIManager.Instance.Open<DlgContextMenu>();
						List<MenuElement> menuElements = new List<MenuElement>();
						// Copy and cut are added disabled, because this menu only opens when there
						// is no usable selection to copy or cut.
						menuElements.Add(new MenuItemCopyItems() { IsActive = false });
						menuElements.Add(new MenuItemCutItems() { IsActive = false });
						var itemPasteItems = new MenuItemPasteItems();
						// Paste stays enabled only when the clipboard has content and an open file
						// with a current page exists. If any of these is missing, it is greyed
						// out.
						if (!(!ClipboardManager.Instance.IsClipboardEmpty() && FileManager.Instance.CurrentFile != null) || FileManager.Instance.CurrentFile.CurrentPage == null)
						{
							itemPasteItems.IsActive = false;
						}
						menuElements.Add(itemPasteItems);
						menuElements.Add(new MenuItemSplitLine());
						menuElements.Add(new MenuItemOnTransition());
						menuElements.Add(new MenuItemChangeBackGround());
						// The template entry appears only when the "DisplayTemplate" module item
						// is active. Its argument, true or false, follows
						// TemplateController.CanUseTemplate.
						if (ModuleUIManager.Instance.IsItemActive("DisplayTemplate"))
						{
							if (TemplateController.Instance.CanUseTemplate)
							{
								menuElements.Add(new MenuItemDisplayTemplate(true));
							}
							else
							{
								menuElements.Add(new MenuItemDisplayTemplate(false));
							}
						}
						// The foreground entry is added only when the "RightMenuBtnForeground"
						// module item is active.
						if (ModuleUIManager.Instance.IsItemActive("RightMenuBtnForeground"))
						{
							menuElements.Add(new MenuItemChangeForeground());
						}
						menu?.CreateMenu(menuElements);
					}
					else if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
					{
						if (!TransitionPlayControl.Instance.CheckIsPlaying())
						{
							DlgContextMenu menu = UIManager.Instance.Open<DlgContextMenu>();

							if (menu != null)
							{
								List<MenuElement> menuElements = new List<MenuElement>();
								bool canLastPage = true;
								if (FileManager.Instance.CurrentFile.CurrentPageIndex == 0)
								{
									canLastPage = false;
									var overActions = PlayActionControl.Instance.GetPlayOverActions();
									var playingActions = PlayActionControl.Instance.GetPlayingActions();
									if (overActions != null && overActions.Count > 0)
									{
										canLastPage = true;
									}
									if (playingActions != null && playingActions.Count > 0)
									{
										canLastPage = true;
									}
								}
								if (PlayControl.Instance.IsTailPage)
								{
									canLastPage = true;
								}
								if (ModuleUIManager.Instance.IsItemActive("Brush"))
								{
									var brushElement = new MenuItemPointerOptions();
									menuElements.Add(brushElement);
								}

								var lastPage = new MenuItemPlayPreviousPage();
								lastPage.IsActive = canLastPage;
								menuElements.Add(lastPage);

								var nextPage = new MenuItemPlayNextPage();
								menuElements.Add(nextPage);

								if (RecorderUtility.IsRecording())
								{
									menuElements.Add(new MenuItemExitPlayModeByVideoRecording());
								}
								else
								{
									var exitPlayMode = new MenuItemExitPlayMode();
									menuElements.Add(exitPlayMode);
								}

								menu.CreateMenu(menuElements);
							}
						}
					}
				}
			}
		}

		private void OnMouseLeftClickDown(MouseManager.ResonseInfo eventinfo)																//鼠标左键按下回调函数
		{
			// A click on empty space has no target, so there is no item to look up.
			if (eventinfo.objTarget != null)
			{
				BaseInstance item = FileManager.Instance.GetItem(eventinfo.objTarget);
				// Only items that implement IHyperlinkInstance can carry a link. All other items
				// are ignored.
				if (item != null && item is IHyperlinkInstance)
				{
					IHyperlinkData cursorChangeData = null;
					// Link data is picked only in Edit, and only while Ctrl is held. In any other
					// state cursorChangeData stays null and the click does nothing here.
					if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
					{
						if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))            //ctrl按下鼠标样式替换
						{
							// The app manager takes focus before the link runs, so keyboard input
							// after the Ctrl-click goes to it.
							FocusControl.Instance.SetFocus(this);
							if (HyperLinkRule.Instance.CheckCanInvokeHyperlinkInEditState(item))            //检测能否处理超链接
							{
								IHyperlinkData data = HyperLinkRule.Instance.GetItemHyperlinkDataOnMousePos(item);
								if (data != null && HyperLinkRule.Instance.GetHyperlinkChangeCursorPermit(data))        //是否允许光标替换
								{
									cursorChangeData = data;
									// On mouse down, switch-page links are dropped unless their
									// type is SwitchTitlePage. For example, a link to the next
									// page does nothing on down, while a title-page link goes on.
									if (cursorChangeData is HyperlinkSwitchPageData && !(cursorChangeData as HyperlinkSwitchPageData).SwitchPageType.Equals(HyperlinkSwitchPageType.SwitchTitlePage))
									{
										cursorChangeData = null;
									}
								}
							}
							else      //如果不能替换数据，则使用静态单击替换鼠标指针数据 检测静态超链接数据
							{
								// If the rule does not allow a link at the mouse position, the
								// item's own static link data is used instead, with the same
								// switch-page filter.
								cursorChangeData = (item as IHyperlinkInstance).GetHyperlinkData();
								if (cursorChangeData is HyperlinkSwitchPageData && !(cursorChangeData as HyperlinkSwitchPageData).SwitchPageType.Equals(HyperlinkSwitchPageType.SwitchTitlePage))
								{
									cursorChangeData = null;
								}
							}
						}
					}
					// HyperlinkNoneData means the item has no link, so it is treated like null.
					if (cursorChangeData != null && !(cursorChangeData is HyperlinkNoneData))
					{
						//调用Form处理更新isEventBegin参数
						if (item is ItemFormComp)
						{
							(item as ItemFormComp).HyperlinkInvoke(true);
						}
						else if (item is ItemText)
						{
							(item as ItemText).HyperlinkInvoke(true);
						}
						else
						{
							// isHyperlinkData stays true unless the editor branch below has
							// already opened the target itself. When it stays true, the generic
							// hyperlink module runs the link.
							bool isHyperlinkData = true;
							if (Application.isEditor)
							{
								// A document-page link keeps a media instance id, not a path. The
								// PDF is found in the cached media instances and opened by path.
								if (cursorChangeData is HyperlinkNavigateToDocPageData)
								{
									string url = (cursorChangeData as HyperlinkNavigateToDocPageData).MediaInstanceId;  //获得文档用webplayer播放需要 MediaInstanceid
									if (!string.IsNullOrEmpty(url))
									{
										if (FileManager.Instance.CachedMediaInstances.ContainsKey(url))
										{
											PDFInstance pdfItem = FileManager.Instance.CachedMediaInstances[url] as PDFInstance;;  //遍历cache寻找，待优化顺序维护
											if (pdfItem != null)
											{
												SymeVanPluginFacade.Instance.OpenPDFUrl(pdfItem.MediaFileInfo.FileAbsolutePath, 1, false);//编辑器用第3个参数区分
												// Once the plugin has opened the PDF, the generic
												// hyperlink call is skipped so the document is not
												// opened twice.
												isHyperlinkData = false;
											}
											else
											{
												Debug.LogError(" tester---------------------cinFile没有这个值-------------------");
											}
										}
										else
										{
											Debug.LogError("---tester---------------------cinFile没有这个值-------------------");
										}
									}
								}
								else if (cursorChangeData is HyperlinkOpenFileData)
								{
									string filePath = (cursorChangeData as HyperlinkOpenFileData).FilePath;
									if (!string.IsNullOrEmpty(filePath))
									{
										string ext = Path.GetExtension(filePath);
										// .pptx and .3dpx files are opened as documents through
										// OpenFile, with OnBeforeOpenFile as its callback. Any
										// other extension goes to the hyperlink module.
										if (".pptx".Equals(ext, StringComparison.OrdinalIgnoreCase))
										{
											isHyperlinkData = false;
										}
										else if (ext.Equals(".3dpx", StringComparison.OrdinalIgnoreCase))
										{
											isHyperlinkData = false;
										}
										if (!isHyperlinkData)
										{
											OpenFile.Open(filePath, OnBeforeOpenFile);
										}
									}
								}

							}
							if (isHyperlinkData)
							{
								HyperlinkModule.Instance.InvokeHyperlink(cursorChangeData);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Passed to OpenFile.Open as its callback. In normal play mode it closes the currently
		/// open file, if there is one.
		/// </summary>
		private void OnBeforeOpenFile()
		{
			if (RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY)
			{
				if (FileManager.Instance.CurrentFile != null)
				{
					CloseFile.Close(FileManager.Instance.CurrentFile);
				}
			}
		}

		/// <summary>
		/// Mirrors OnMouseLeftClickDown for button release, with two differences. Ctrl does not
		/// need to be held, and switch-page links are not filtered out. It too picks link data only
		/// in Edit state.
		/// </summary>
		private void OnMouseLeftClickUp(MouseManager.ResonseInfo eventinfo)                                                                 //鼠标左键抬起回调函数 
		{
			if (eventinfo.objTarget != null)
			{
				BaseInstance item = FileManager.Instance.GetItem(eventinfo.objTarget);
				if (item != null && item is IHyperlinkInstance)
				{
					// Link data is picked from the rule at the mouse position when the rule allows
					// it. Otherwise the item's static link data is used.
					IHyperlinkData cursorChangeData = null;
					if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
					{
						if (HyperLinkRule.Instance.CheckCanInvokeHyperlinkInEditState(item))            //检测能否处理超链接
						{
							IHyperlinkData data = HyperLinkRule.Instance.GetItemHyperlinkDataOnMousePos(item);
							if (data != null && HyperLinkRule.Instance.GetHyperlinkChangeCursorPermit(data))        //是否允许光标替换
							{
								cursorChangeData = data;
							}
						}
						else        //如果不能替换数据，则使用静态单击替换鼠标指针数据 检测静态超链接数据
						{
							cursorChangeData = (item as IHyperlinkInstance).GetHyperlinkData();
						}
					}
					if (cursorChangeData != null && !(cursorChangeData is HyperlinkNoneData))
					{
						//调用Form处理更新isEventBegin参数
						if (item is ItemFormComp)
						{
							(item as ItemFormComp).HyperlinkInvoke(false);
						}
						else if (item is ItemText)
						{
							(item as ItemText).HyperlinkInvoke(false);
						}
						else
						{
							// The same editor-only shortcut as on mouse down. Document-page links
							// open as PDFs, and .pptx or .3dpx files open through OpenFile. Any
							// other link goes to HyperlinkModule.
							bool isHyperlinkData = true;
							if (Application.isEditor)
							{
								if (cursorChangeData is HyperlinkNavigateToDocPageData)
								{
									string url = (cursorChangeData as HyperlinkNavigateToDocPageData).MediaInstanceId;  //获得文档用webplayer播放需要 MediaInstanceid
									if (!string.IsNullOrEmpty(url))
									{
										if (FileManager.Instance.CachedMediaInstances.ContainsKey(url))
										{
											PDFInstance pdfItem = FileManager.Instance.CachedMediaInstances[url] as PDFInstance;;  //遍历cache寻找，待优化顺序维护
											if (pdfItem != null)
											{
												SymeVanPluginFacade.Instance.OpenPDFUrl(pdfItem.MediaFileInfo.FileAbsolutePath, 1, false);//编辑器用第3个参数区分
												isHyperlinkData = false;
											}
											else
											{
												Debug.LogError(" tester---------------------cinFile没有这个值-------------------");
											}
										}
										else
										{
											Debug.LogError("---tester---------------------cinFile没有这个值-------------------");
										}
									}
								}
								else if (cursorChangeData is HyperlinkOpenFileData)
								{
									string filePath = (cursorChangeData as HyperlinkOpenFileData).FilePath;
									if (!string.IsNullOrEmpty(filePath))
									{
										string ext = Path.GetExtension(filePath);
										if (".pptx".Equals(ext, StringComparison.OrdinalIgnoreCase))
										{
											isHyperlinkData = false;
										}
										else if (ext.Equals(".3dpx", StringComparison.OrdinalIgnoreCase))
										{
											isHyperlinkData = false;
										}
										if (!isHyperlinkData)
										{
											OpenFile.Open(filePath, OnBeforeOpenFile);
										}

									}
								}
							}
							if (isHyperlinkData)
							{
								HyperlinkModule.Instance.InvokeHyperlink(cursorChangeData);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A double click acts only when it lands on a non-UI object while the AI object is
		/// selected. In Edit state it starts AI editing, and in any other state it opens the AI
		/// assistant menu.
		/// </summary>
		private void OnMouseDoubleClick(MouseManager.ResonseInfo eventinfo)                                                                //左键双击的回调函数
		{
			if (eventinfo.objTarget != null)
			{
				if (eventinfo.objTarget.layer == LayerId.UI)
				{ //当鼠标双击点在UI物体上，不做任何处理
					return;
				}
				else if (AIManager.Instance.IsSelected)
				{
					if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
					{
						AIManager.Instance.EnterEdit();
					}
					else
					{
						UIManager.Instance.Open<DlgAIAssistantMenu>();
					}
				}
			}
		}

		private void OnGeneralMouseEventListener(MouseManager.ResonseInfo eventinfo)
		{
			// Zoom needs all of the following: Ctrl held, an event that is neither the first nor
			// the last of its sequence, and the pointer inside the window.
			if (((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))      //ctrl + 鼠标滚轮上下的事件
								&& !eventinfo.isEventEnd && !eventinfo.isEventBegin && MouseInScreen()))
			{
				// A zero delta or an open modal dialog stops the zoom.
				if (eventinfo.delta != Vector2.zero && ModalProxy.Instance.Count == 0)
				{
					bool isOperation = true;        //如果当前工具条在编辑状态，而鼠标不在工具条上，则继续场景放大、缩小的操作；否则触发放大、缩小按钮的使用
					// Over UI, the zoom goes on only if the scroll mode is already EditScene and
					// the pointer is over the menu bar. Over the scene, a non-empty selection
					// stops the page zoom.
					if (eventinfo.objTarget != null && eventinfo.objTarget.layer == LayerId.UI)
					{
						isOperation = MouseScrollHelper.mouseScrollType == MouseScrollHelper.MouseScrollType.EditScene && MouseInMenuBar(eventinfo.objTarget.transform);
					}
					else
					{
						var items = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
						if (items != null && items.Count > 0)
						{
							isOperation = false;
						}
					}
					if (isOperation)
					{
						MouseScrollHelper.mouseScrollType = MouseScrollHelper.MouseScrollType.EditScene;
						// The zoom step grows with the wheel delta. For example, delta.y = -2
						// gives a step of 2 × 0.05 = 0.1 in either direction. The sign is not
						// used, because the isScrollDown and isScrollUp flags set the direction.
						float multiple = Mathf.Abs(eventinfo.delta.y) * 0.05f;
						if (eventinfo.isScrollDown)
						{
							PageScaleController.Instance.DecPageScale(multiple);
							// Each zoom step also records a shortcut statistic, one for
							// Ctrl+scroll-down and one for Ctrl+scroll-up.
							StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_ScrollDown]);
						}
						else if (eventinfo.isScrollUp)
						{
							PageScaleController.Instance.AddPageScale(multiple);
							StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_ScrollUp]);
						}
					}
				}
			}
			// Always called, even after a zoom. OnScrollPage returns early whenever Ctrl is held,
			// so a single scroll never both zooms and changes page.
			OnScrollPage(eventinfo);
		}

		//scroll mouse for switch page
		private void OnScrollPage(MouseManager.ResonseInfo eventinfo)
		{
			// Page switching needs the middle-button event with no UI under the pointer and no
			// modal dialog open. It also needs Ctrl and Shift released, so it does not clash with
			// zoom or other modified scrolls.
			if (eventinfo.mousekey == EMouseKey.Middle && !(eventinfo.objTarget != null && eventinfo.objTarget.layer == LayerId.UI) && ModalProxy.Instance.Count == 0)
			{
				if (!Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl) && !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift))
				{
					if (!eventinfo.isEventEnd && !eventinfo.isEventBegin && MouseInScreen())
					{
						if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
						{
							// In Play, scrolling changes page only when
							// UseMouseScrolSwitchPageInPlayState is set. Down goes to the next
							// page and up to the previous one.
							if (UseMouseScrolSwitchPageInPlayState)
							{
								if (eventinfo.isScrollDown)
								{
									PlayControl.Instance.SwitchNextPage();
								}
								else if (eventinfo.isScrollUp)
								{
									PlayControl.Instance.SwitchLastPage();
								}
							}
						}
						else
						{
							if (FileManager.Instance.CurrentFile != null)
							{
								if (eventinfo.isScrollDown)
								{
									// In other states the page index moves by one in the scroll
									// direction. If GetPage returns null for that index, the
									// current page stays.
									PageInstance pageInstance = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPageIndex + 1);
									if (pageInstance != null)
									{
										FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, pageInstance);
									}
								}
								else if (eventinfo.isScrollUp)
								{
									PageInstance pageInstance = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPageIndex - 1);
									if (pageInstance != null)
									{
										FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, pageInstance);
									}
								}
							}
						}
					}
				}
			}
		}

		//鼠标是否在屏幕区域内
		private bool MouseInScreen()
		{
			Vector2 pos = Input.mousePosition;
			// The bounds are strict, so a pointer at x = 0 or y = 0, or exactly on the right or
			// top edge, counts as outside.
			if (pos.x > 0 && pos.x < Screen.width && pos.y > 0 && pos.y < Screen.height)
			{
				return true;
			}
			return false;
		}

		//鼠标是否指向菜单栏
		private bool MouseInMenuBar(Transform tran)
		{
			// Returns false when the main dialog does not exist, so zoom over UI then never counts
			// as a menu-bar scroll.
			DlgMain dlg = UIManager.Instance.GetExistDlg<DlgMain>();
			if (dlg != null)
			{
				return dlg.TransfromInMenuBar(tran);
			}
			return false;
		}

		/// <summary>
		/// Only outside Play, and only for text items whose root has a TextObjectInfo. The first
		/// call creates the 3D text input and subscribes OnTextValueChange. Later calls reuse the
		/// existing input, so the listener is added only once. An input that is not focused is
		/// enabled again.
		/// </summary>
		private static void EditFormText(ItemText itemText, int pageIndex, bool b)
		{
			if (itemText != null && itemText.Root != null)
			{
				if (PPTStateManager.Instance.CurState != FSMStateEnum.Play)
				{
					TextObjectInfo textObjectInfo = itemText.Root.GetComponent<TextObjectInfo>();
					if (textObjectInfo != null)
					{
						FormText3DInput formInput = textObjectInfo.gameObject.GetComponent<FormText3DInput>();
						if (formInput == null)
						{
							formInput = Text3DInputUtility.Instance.ShowInput<FormText3DInput>(itemText);
							formInput.onValueChange.AddListener(OnTextValueChange);
						}
						else if (!formInput.IsFocus)
						{
							formInput.enabled = true;
						}
						// The input is pointed at the given item each time, including when it was
						// created earlier for another call.
						formInput.itemText = itemText;
					}
				}
			}
		}

		/// <summary>
		/// Forwards each edit from the 3D text input to the form event manager, together with the
		/// transform that changed.
		/// </summary>
		private static void OnTextValueChange(Transform tran, string text)
		{
			FormEventManager.Instance.On3DTextValueChanged(tran, text);
		}
		#region 禁用的MouseEventHandler接口
		/// <summary>
		/// Each pointer callback in this region looks up a MouseEventHandler on the object and
		/// calls its matching "Precisely" method. Objects without a handler are skipped.
		/// </summary>
		private static void OnPointerEnterForm(GameObject o, UnityEngine.EventSystems.PointerEventData eventData)
		{
			var handler = o.GetComponent<MouseEventHandler>();
			if (handler != null)
			{
				handler.OnPointerEnterPrecisely(eventData);
			}
		}

		private static void OnPointerExitForm(GameObject o, UnityEngine.EventSystems.PointerEventData eventData)
		{
			var handler = o.GetComponent<MouseEventHandler>();
			if (handler != null)
			{
				handler.OnPointerExitPrecisely(eventData);
			}
		}

		private static void OnPointerDownForm(GameObject o, UnityEngine.EventSystems.PointerEventData eventData)
		{
			var handler = o.GetComponent<MouseEventHandler>();
			if (handler != null)
			{
				handler.OnPointerDownPrecisely(eventData);
			}
		}

		private static void OnPointerUpForm(GameObject o, UnityEngine.EventSystems.PointerEventData eventData)
		{
			var handler = o.GetComponent<MouseEventHandler>();
			if (handler != null)
			{
				handler.OnPointerUpPrecisely(eventData);
			}
		}

		private static void OnBeginDragForm(GameObject o, UnityEngine.EventSystems.PointerEventData eventData)
		{
			var handler = o.GetComponent<MouseEventHandler>();
			if (handler != null)
			{
				handler.OnBeginDragPrecisely(eventData);
			}
		}

		private static void OnDragForm(GameObject o, UnityEngine.EventSystems.PointerEventData eventData)
		{
			var handler = o.GetComponent<MouseEventHandler>();
			if (handler != null)
			{
				handler.OnDragPrecisely(eventData);
			}
		}

		private static void OnEndDragForm(GameObject o, UnityEngine.EventSystems.PointerEventData eventData)
		{
		}

		private static void OnEnableMouseEventHandler(GameObject o, bool enable)
		{
		}
        #endregion

        /// <summary>
        /// These three static helpers forward to the editor selection and gizmo singletons.
        /// ClearSelection is called with true.
        /// </summary>
        private static void OnClearSelection()
		{
			MonoSingletonBase<EditorObjectSelection>.Instance.ClearSelection(true);
		}

		private static GameObject OnPickSelectObject()
		{
			return MonoSingletonBase<EditorObjectSelection>.Instance.GetPickedObject();
		}

		private static void OnEnableGizmo(bool enable)
		{
			MonoSingletonBase<EasyGizmoManager>.Instance.ShowGizmo(enable);
		}

		/// <summary>
		/// Media modules are told about the freeze first, and then the AI is stopped with true.
		/// </summary>
		void OnApplicationFreeze()
		{
			MediaModuleEvent.OnApplicationFreeze.Invoke();
			AIManager.Instance.AIStop(true);
		}
		private void OnSelectedItemsChange(List<BaseInstance> items)
		{
			// The action selection is always cleared first. A null or empty selection therefore
			// leaves no actions selected.
			var actionSelection = DependencyInjection.Container.Resolve<ActionSelection>();
			actionSelection.Clear();
			if (items != null && items.Count > 0)
			{
				if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
				{
					// Only actions on the current page of the open file are selected. They are
					// looked up for exactly the newly selected items.
					var actionDatas = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, items);
					actionSelection.Select(actionDatas);
				}
			}

			if (items != null && items.Count > 0)
			{
				List<ItemFormComp> list = new List<ItemFormComp>();
				for (int i = 0; i < items.Count; i++)
				{
					BaseInstance baseInstance = items[i];
					if (baseInstance == null)
					{
						MouseEventHandler handler = gameObject.GetComponentInParent<MouseEventHandler>();
						if (handler != null)
						{
							baseInstance = FileManager.Instance.GetItem(handler.gameObject);
							if (baseInstance != null)
							{
								OnSelectItem(baseInstance);
							}
						}
					}
					else
					{
						OnSelectItem(baseInstance);
					}
					// In simple-player mode, form components whose data is marked IsRealItem are
					// collected for the form event manager.
					if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
					{
						if (baseInstance != null && baseInstance is ItemFormComp)
						{
							ItemFormComp itemFormComp = baseInstance as ItemFormComp;
							if ((itemFormComp.itemDataForm as BaseData).IsRealItem)
							{
								list.Add(itemFormComp);
							}
						}
					}
				}
				if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
				{
					// The collected list is sent even when it is empty. In that case the current
					// form item is also cleared with null.
					FormEventManager.Instance.OnEditSelectListChange(list);
					if (list.Count == 0)
					{
						FormEventManager.Instance.OnGetSelectCurrentItem(null);
					}
				}
				else
				{
					if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
					{
						FormEventManager.Instance.OnEditSelectListChange(null);
						FormEventManager.Instance.OnGetSelectCurrentItem(null);
					}
				}
				// Focus is updated only for a non-empty selection.
				SetFocus(items);
			}
		}

		/// <summary>
		/// Focus rules: if exactly one item is selected and its root has a FocusItem, that item
		/// gets focus. If there is one item without a FocusItem, or more than one item, the app
		/// manager takes focus. A single item with a null Root, or an empty list, leaves focus
		/// unchanged.
		/// </summary>
		private void SetFocus(List<BaseInstance> items)
		{
			if (items != null)
			{
				bool isSetFocus = false;
				if (items.Count == 1)
				{
					if (items[0].Root != null)
					{
						var focusItem = items[0].Root.GetComponent<FocusItem>();
						if (focusItem != null)
						{
							FocusControl.Instance.SetFocus(focusItem);
						}
						else
						{
							isSetFocus = true;
						}
					}
				}
				else if (items.Count > 1)
				{
					isSetFocus = true;
				}
				if (isSetFocus)
				{
					FocusControl.Instance.SetFocus(this);
				}
			}
		}

		private void OnSelectItem(BaseInstance item)
		{
			if (item != null)
			{
				// Only simple-player mode reports the current form item. Other item types and
				// modes are ignored.
				if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
				{
					if (item is ItemFormComp)
					{
						FormEventManager.Instance.OnGetSelectCurrentItem(item as ItemFormComp);
					}
				}
			}
		}

		/// <summary>
		/// Returns the item after currentItem in the current page's item list, wrapping around at
		/// the end. For example, with 3 items and the current one at index 2, (2 + 1) % 3 = 0 gives
		/// the first item. If the item is not found, or there is no page, the same item comes back.
		/// </summary>
		private BaseInstance GetNextItem(BaseInstance currentItem)
		{
			BaseInstance item = currentItem;
			if (item != null)
			{
				var items = FileManager.Instance.CurrentFile?.CurrentPage?.ListItems;

				for (int i = 0; items != null && i < items.Count; i++)
				{
					if (items[i].Equals(item))
					{
						item = items[(i + 1) % items.Count];
						break;
					}
				}
			}
			return item;
		}

		/// <summary>
		/// Returns the first item on the current page, or null when there is no file, no page or no
		/// items.
		/// </summary>
		private BaseInstance GetStartItem()
		{
			BaseInstance item = null;
			var items = FileManager.Instance.CurrentFile?.CurrentPage?.ListItems;
			if (items != null && items.Count > 0)
			{
				item = items[0];
			}
			return item;
		}

		/// <summary>
		/// On gaining focus, the app manager becomes both the current and the default keyboard
		/// responder. It also registers its GameObject for raw keyboard input and becomes the
		/// clipboard responder.
		/// </summary>
		public void GotFocus()
		{
			KeyboardGeneralControl.Instance.SetCurrentResponser(this);
			KeyboardGeneralControl.Instance.SetDefaultResponser(this);

			KeyboardInputControl.Instance.AddResponseKeyboardTarget(gameObject, OnKeyboardEventListener);
			ClipboardResponControl.Instance.SetCurrentResponser(this);

		}

		public void LostFocus()
		{
			// Only the raw keyboard target is removed. The keyboard and clipboard responder
			// settings made in GotFocus are left as they are.
			KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(gameObject);
		}

		public void Response(KeyboardManager.ResonseInfo eventinfo)
		{
			// The same handler that GotFocus registers for raw keyboard input, so both paths
			// behave the same.
			OnKeyboardEventListener(eventinfo);
		}

		/// <summary>
		/// Settings are applied only when the event carries a model.
		/// </summary>
		private void Instance_OnApplyProcessEvent(object sender, PublicSettingArgs e)
		{
			if (e.Model != null)
			{
				ApplySetting(e);
			}
		}

		private void Instance_OnLoadCompletedEvent(object sender, PublicSettingArgs e)
		{
			if (e.Model != null)
			{
				/*读取安装配置默认语言*/
				InstallMultiLanguageConfig.Instance.GetInstallLanguage();

				// On first install, the language chosen at install time replaces the one in the
				// shared settings model.
				if (InstallMultiLanguageConfig.Instance.IsFirstInstall)
				{
					//如果是第一次安装，使用安装语言
					PublicSettingManager.Instance.PublicSettingModel.language = InstallMultiLanguageConfig.Instance.InstallLanguage;
				}
				/*适应老版本，将语言类型转成新语言类型*/
				if (int.TryParse(e.Model.language.ToString(), out int languageInt))
				{
					e.Model.language = LanguageType.SimplifiedChinese;
				}
				/*适应老版本，设置默认资源区域*/
				if (int.TryParse(e.Model.resourceRegion.ToString(), out languageInt))
				{
					e.Model.resourceRegion = ResourceType.China;
				}
				// The settings are saved before they are applied, so the values from the steps
				// above are written to file.
				PublicSettingManager.Instance.SaveConfigToFile();

				//刷新语言、背景图片
				ApplySetting(e);
			}
		}

		private void ApplySetting(PublicSettingArgs e)
		{
			// The language must be set before the update language table is built. The table is
			// indexed by the language's integer value, and the update manager reads it from there.
			MultiLanguageManager.Instance.SetLanguage(MultiLanguageDef.ConvertLanguage(e.Model.language));
			int language = (int)e.Model.language;
			InitUpdateLanguageDic();
			PriviZo.Update.UpdateManager.Instance.SetOptionW(PriviZo.Update.OptionType.NET_UPDATE_CURRENT_LANG, UpdateLanguageDic[language]);

			// Also applies the basic-operation shortcut switch and the frame rate from the same
			// settings model.
			BasicOperationModule.Instance.EnableShortcut(e.Model.EnableBasicOperationShortcut);

			FrameUtility.SetFrameRate(e.Model.FrameRate);
		}

		private void OnPPTSceneCreated()
		{
			// The scene track is refreshed for the default scene id first. After that the scene
			// data is requested from the server and the local scene asset bundles are updated.
			RefreshSceneTrack(PPTSceneController.Instance.GetDefaultSceneDataId());

			SceneDataManager.Instance.RequestServer();

			SceneDataManager.Instance.UpdateLoaclSceneAssetBundle();
		}
	}
}
