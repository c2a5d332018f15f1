/*
 * Drives one tab in a Unity tab strip for a document that is open or still opening. Awake finds
 * the child widgets by name and subscribes to FileManager, FileMarkHelper, OpenFile and
 * MouseManager events, and each handler acts only when the event's file or path matches this tab.
 * A tab may start with only a path while loading; when open completes or a matching file is added,
 * SetFile binds the FileInstance and refreshes the title, dirty marker, divider, progress-bar
 * offset and layout. RefreshItems lays the sign image, title, dirty text and close button out in a
 * row and hides pieces that do not fit. The tab destroys itself when its file closes or its open
 * is cancelled, and OnDestroy removes every subscription.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.PPTFile;
using GalroRo;
using SylaTec;
using PriviZo.InputEvent;
using DG.Tweening;

namespace EltaTix
{

	internal class FileTab : MonoBehaviour
	{
		/// <summary>
		/// Bound document; stays null while the tab only knows a path, and most handlers compare it
		/// by reference against event files.
		/// </summary>
		private FileInstance file = null;
		/// <summary>
		/// Lets open progress, completion, cancel and add events be matched before a FileInstance
		/// exists; replaced with the saved path after a successful save.
		/// </summary>
		private string filePath = string.Empty;
		/// <summary>
		/// Title text currently shown; RefreshItems measures this string to decide how much width
		/// the title needs.
		/// </summary>
		private string fileName = string.Empty;
		/// <summary>
		/// True while a mark sprite is assigned. RefreshItems switches the sign's active state for
		/// space reasons, so this flag is what records whether a mark exists.
		/// </summary>
		private bool isSetSign = false;
		/// <summary>
		/// Cached dirty state; only updated while a file is bound, so a path-only tab keeps its
		/// last value.
		/// </summary>
		private bool isDirty = false;
		/// <summary>
		/// Tab width in unscaled units; AdaptSize multiplies it by
		/// ScreenResolutionHelper.ScaleRatio.
		/// </summary>
		private float normalMaxWidth = 190f;

		private RectTransform recTrans = null;
		private Toggle toggleSwitchFile = null;
		private Transform transFileSplit = null;
		private Slider sliderProgress = null;
		private RectTransform rectContainer = null;
		private RectTransform rectImageSign = null;
		private Image imageSign = null;
		private TextContentAdapter textAdapter = null;
		private RectTransform rectTextTitle = null;
		private Text textTitle = null;
		private RectTransform rectTextDirty = null;
		private Text textDirty = null;
        private RectTransform rectBtnCloseFile = null;
        private Button btnCloseFile = null;
        private RectTransform rectSliderProgress;
        /// <summary>
        /// Set once open completes, after which open-progress events are ignored so a late one
        /// cannot show the bar again.
        /// </summary>
        private bool isOpenDone = false;
        private Color color = new Color(0f, 0.7f, 1f);
        /// <summary>
        /// Number of colour tweens in one blink run; with ItemBlink starting at 0 this gives four
        /// one-second tweens ending back on white.
        /// </summary>
        private int blinkCount = 4;
        /// <summary>
        /// The toggle's graphic as an Image; null when that graphic is not an Image, in which case
        /// blinking does nothing.
        /// </summary>
        private Image _checkMark;




        #region MonoBehaviour method

        private void Awake()
		{
			recTrans = transform as RectTransform;
			toggleSwitchFile = transform.GetComponent<Toggle>();
			// Set before the listener is attached so this initial reset does not run
			// OnSwitchFileValueChanged.
			toggleSwitchFile.isOn = false;
			toggleSwitchFile.onValueChanged.AddListener(OnSwitchFileValueChanged);
			// Each lookup below depends on the prefab's child names; a renamed child leaves the
			// field null and a later access throws.
			transFileSplit = transform.Find("FileSplit");
			transFileSplit.gameObject.SetActive(false);
            rectSliderProgress = transform.Find("SliderProgress") as RectTransform;
            sliderProgress = transform.Find("SliderProgress").GetComponent<Slider>();
			sliderProgress.gameObject.SetActive(false);

			rectContainer = transform.Find("Container") as RectTransform;
			rectImageSign = rectContainer.Find("ImageSign") as RectTransform;
			imageSign = rectImageSign.GetComponent<Image>();
			rectImageSign.gameObject.SetActive(false);
			rectTextTitle = rectContainer.Find("TitleText") as RectTransform;
			// The adapter is added at runtime and fed the title string by SetTabTitle.
			textAdapter = rectTextTitle.gameObject.AddComponent<TextContentAdapter>();
			textTitle = rectTextTitle.GetComponent<Text>();
			rectTextDirty = rectContainer.Find("TextDirty") as RectTransform;
			textDirty = rectTextDirty.GetComponent<Text>();
			rectTextDirty.gameObject.SetActive(false);
            rectBtnCloseFile = rectContainer.Find("BtnCloseFile") as RectTransform;
            btnCloseFile = rectBtnCloseFile.GetComponent<Button>();
			btnCloseFile.onClick.AddListener(OnBtnCloseFileClick);
            _checkMark = toggleSwitchFile.graphic as Image;
            // Every subscription here has a matching removal in OnDestroy; keep the two lists in
            // step so a destroyed tab is not called back.
            FileManager.Instance.OnFileAdd += Instance_OnFileAdd;
            FileManager.Instance.OnFileStatusChanged += Instance_OnFileStatusChanged;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileSaveStart += Instance_OnFileSaveStart;
            FileManager.Instance.OnFileSaveProgressChanged += Instance_OnFileSaveProgressChanged;
            FileManager.Instance.OnFileSaveCompeleted += OnFileSaveCompeleted;
            FileManager.Instance.OnFileOpenCancel += Instance_OnFileOpenCancel;
			FileManager.Instance.OnFileOpenProgressChanged += Instance_OnFileOpenProgressChanged;
			FileManager.Instance.OnFileOpenCompeleted += Instance_OnFileOpenCompeleted;
			FileManager.Instance.OnFileCloseCompeleted += Instance_OnFileCloseCompeleted;
			FileMarkHelper.Instance.FileMarkClear += Instance_FileMarkClear;
			FileMarkHelper.Instance.FileMarkSet += Instance_FileMarkSet;
            OpenFile.OpenFileIgnoreFeedback += StartItemBlink;
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Click, EMouseKey.Left, OnMouseEventListener);
		}

        /// <summary>
        /// Mirrors Awake exactly, unsubscribing from the same singletons and the static OpenFile
        /// event.
        /// </summary>
        private void OnDestroy()
		{
            FileManager.Instance.OnFileAdd -= Instance_OnFileAdd;
            FileManager.Instance.OnFileStatusChanged -= Instance_OnFileStatusChanged;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileSaveStart -= Instance_OnFileSaveStart;
            FileManager.Instance.OnFileSaveProgressChanged -= Instance_OnFileSaveProgressChanged;
            FileManager.Instance.OnFileSaveCompeleted -= OnFileSaveCompeleted;
            FileManager.Instance.OnFileOpenCancel -= Instance_OnFileOpenCancel;
			FileManager.Instance.OnFileOpenProgressChanged -= Instance_OnFileOpenProgressChanged;
			FileManager.Instance.OnFileOpenCompeleted -= Instance_OnFileOpenCompeleted;
			FileManager.Instance.OnFileCloseCompeleted -= Instance_OnFileCloseCompeleted;
			FileMarkHelper.Instance.FileMarkClear -= Instance_FileMarkClear;
			FileMarkHelper.Instance.FileMarkSet -= Instance_FileMarkSet;
			OpenFile.OpenFileIgnoreFeedback -= StartItemBlink;
			MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Click, EMouseKey.Left, OnMouseEventListener);
		}

		/// <summary>
		/// Dirty state is read before RefreshItems because the layout reserves width for the dirty
		/// text only when isDirty is set.
		/// </summary>
		private void Instance_OnFileStatusChanged(object sender, FileStatusChangedEventArgs e)
		{
			if (e.File == file) {
				RefreshTabDirtyNotify();
				RefreshItems();
			}
		}

        /// <summary>
        /// Every tab handles this: the new current tab offsets its slider by -3 and others reset to
        /// 0, matching RefreshSliderProgressState, then all recompute layout and divider because
        /// the divider depends on the current index.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            if (e.CurrentFile == file)
            {
                rectSliderProgress.anchoredPosition = new Vector2(rectSliderProgress.anchoredPosition.x, -3);
                // The switch statistic is recorded only when not in the middle of creating a file
                // and only if another file was current before.
                if (!StatisticEventImpl.Instance.isCreateFile)
                {
                    if(e.OldFile != null)
                    {
                    	PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_SwichPPT]);
                    }
                }
            }
            else
            {
                rectSliderProgress.anchoredPosition = new Vector2(rectSliderProgress.anchoredPosition.x, 0);
            }
            RefreshItems();
			RefreshFileSplit();
		}

		/// <summary>
		/// Binds the file to a tab created with only a path; tabs with an empty path ignore every
		/// add.
		/// </summary>
		private void Instance_OnFileAdd(object sender, FileAddEventArgs e)
		{
			if (!string.IsNullOrEmpty(filePath)) {
				if (e.File.FilePath == filePath) {
					SetFile(e.File);
				}
			}
		}

		/// <summary>
		/// Matched by instance, or by path against either the bound file's path or the stored path,
		/// because a cancel may arrive before or after binding. DestroyImmediate removes the tab at
		/// once.
		/// </summary>
		private void Instance_OnFileOpenCancel(object sender, FileOpenCancelEventArgs e)
		{
			if (e.File != null && e.File == file) {
				DestroyImmediate(gameObject);
			} else if (!string.IsNullOrEmpty(e.FilePath)) {
				if ((file != null && file.FilePath == e.FilePath) || filePath == e.FilePath) {
					DestroyImmediate(gameObject);
				}
			}
		}

		/// <summary>
		/// Keyed by path since the file may not be bound yet.
		/// </summary>
		private void Instance_OnFileOpenProgressChanged(object sender, FileOpenProgressEventArgs e)
		{
			if (e.FilePath == filePath && !isOpenDone) {
				SetProgress(true, e.Progress);
			}
		}

		/// <summary>
		/// Accepted either by instance or by path, so both bound and path-only tabs finish loading;
		/// each branch hides the bar, binds the file and stops further open-progress updates.
		/// </summary>
		private void Instance_OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
		{
			if (file != null && file == e.File) {
				SetProgress(false, 0f);
				SetFile(e.File);
				isOpenDone = true;
			} else if (e.FilePath == filePath) {
				SetProgress(false, 0f);
				SetFile(e.File);
				isOpenDone = true;
			}
		}

		/// <summary>
		/// Save reuses the same progress slider as open, starting from 0.
		/// </summary>
		private void Instance_OnFileSaveStart(object sender, FileSaveStartEventArgs e)
		{
			if (e.File == file) {
				SetProgress(true, 0f);
			}
		}

		private void Instance_OnFileSaveProgressChanged(object sender, FileSaveProgressEventArgs e)
		{
			if (e.File == file) {
				SetProgress(true, e.Progress);
			}
		}

		/// <summary>
		/// On success the saved path replaces the stored one, so later path matches and the title
		/// fallback use the new location; title and layout refresh either way.
		/// </summary>
		private void OnFileSaveCompeleted(object sender, FileSavedEventArgs e)
		{
			if (e.File == file) {
				SetProgress(false, 0f);
				if (e.Result) {
					SetFilePath(e.FilePath);
				}
				RefreshTabTitle();
				RefreshItems();
			}
		}

		/// <summary>
		/// Other tabs recompute their divider, since closing a file can change which tab sits next
		/// to the current one.
		/// </summary>
		private void Instance_OnFileCloseCompeleted(object sender, FileCloseEventArgs e)
		{
			if (e.File != null && e.File == file) {
				DestroyImmediate(gameObject);
			} else {
				RefreshFileSplit();
			}
		}

		/// <summary>
		/// Hides the sign and drops the sprite reference before asking for unused assets to be
		/// unloaded, then relayouts so the title can take the freed width.
		/// </summary>
		private void Instance_FileMarkClear(object sender, FileMarkClearArgs e)
		{
			if (e.File == file) {
				rectImageSign.gameObject.SetActive(false);
                imageSign.sprite = null;
				isSetSign = false;
				RefreshItems();
				AssetUnloadHelper.UnloadUnusedAssets();
			}
		}

		/// <summary>
		/// Stores the mark sprite and sets isSetSign; RefreshItems may still hide the sign if the
		/// tab is too narrow.
		/// </summary>
		private void Instance_FileMarkSet(object sender, FileMarkSetArgs e)
		{
			if (e.File == file) {
				imageSign.sprite = e.Sprite;
				rectImageSign.gameObject.SetActive(true);
				isSetSign = true;
				RefreshItems();
			}
		}

		/// <summary>
		/// Receives every left click in the app; only clicks on this tab or its children with a
		/// bound file act. A second click closes an existing context menu instead of opening
		/// another.
		/// </summary>
		private void OnMouseEventListener(MouseManager.ResonseInfo eventinfo)
		{
			if (eventinfo.objTarget != null && eventinfo.objTarget.transform.IsChildOf(transform)) {
				if (file != null) {
					DlgContextMenu ctxMenu = UIManager.Instance.GetExistDlg<DlgContextMenu>();
					if (ctxMenu != null) {
						UIManager.Instance.Close(ctxMenu);
					} else {
                        // GetWorldCorners fills bottom-left first, so the menu is placed at the
                        // tab's bottom-left corner converted to screen space with the UI camera.
                        var corners = new Vector3[4];
                        (transform as RectTransform).GetWorldCorners(corners);
						Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
						ctxMenu = UIManager.Instance.Open<DlgContextMenu>();
						List<MenuElement> menuElements = new List<MenuElement>();
                        // Close-others is offered only when more than one file is open.
                        if (FileManager.Instance.FileCount > 1) {
                            menuElements.Add(new MenuItemCloseOtherFiles(file));
                        }
						menuElements.Add(new MenuItemCloseAllFiles());
						menuElements.Add(new MenuItemSaveAs(file));
						menuElements.Add(new MenuItemSaveAllFiles());
						menuElements.Add(new MenuItemMarkFile(file, screenPoint));
						// Cancel-mark is offered only while the sign image is active.
						if (rectImageSign.gameObject.activeSelf) {
							menuElements.Add(new MenuItemCancelMarkFile(file));
						}
						// Open-directory needs a path or an entry in PPTFileRecord; key-switch
						// needs the record entry.
						if (!string.IsNullOrEmpty(file.FilePath) || PPTFileRecord.Instance.Contains(file)) {
							menuElements.Add(new MenuItemOpenFileDirectory(file));
						}
						if (PPTFileRecord.Instance.Contains(file)) {
							menuElements.Add(new MenuItemKeySwitch(file));
						}
						ctxMenu.CreateMenu(menuElements, true);
                        ctxMenu.SetPosition(screenPoint);
					}
				}
			}
		}

		#endregion

		#region Tab Switch

		/// <summary>
		/// Styles the tab for selected or unselected state, with every size scaled by ScaleRatio:
		/// selected uses sign 20, close button 21 at x -7.5, fonts 14 and a brighter colour;
		/// unselected uses 16, 16 at x -10, 12 and a dimmer colour. With ratio 2 a selected title
		/// font becomes 28.
		/// </summary>
		private void OnSwitchFileValueChanged(bool isOn)
		{
			int ratio = ScreenResolutionHelper.ScaleRatio;
			if (isOn) {

                (imageSign.transform as RectTransform).sizeDelta = new Vector2(20, 20) * ratio;
                if (btnCloseFile != null)
                {
                    RectTransform btnCloseRect = btnCloseFile.GetComponent<RectTransform>();
                    if (btnCloseRect != null)
                    {
                        btnCloseRect.sizeDelta = new Vector2(21f, 21f) * ratio;
                        Vector2 anchor = btnCloseRect.anchoredPosition;
                        anchor.x = -7.5f;
                        btnCloseRect.anchoredPosition = anchor;
                    }
                    else { Debug.LogError(" ## Uni Output ## cls:FileTab func:OnSwitchFileValueChanged info: not found Recttransform Close File ! "); }
                    
                }else { Debug.LogError(" ## Uni Output ## cls:FileTab func:OnSwitchFileValueChanged info: not found Button Close File ! "); }
            
				textTitle.fontSize = 14 * ratio;
                textTitle.color = new Color32(218, 244, 255, 255);
				textDirty.fontSize = 14 * ratio;
                textDirty.color = new Color32(218, 244, 255, 255);
				// Selecting a bound tab asks FileManager to switch files; selecting a tab whose
				// path is still in FileOpeningCache only shows a wait toast.
				if (file != null) {
					FileManager.Instance.SwitchCurrentFile(file);
				} else if (!string.IsNullOrEmpty(filePath)) {
					if (FileOpeningCache.Instance.Contains(filePath)) {
						DlgToast.ShowToast(MultiLanguageDef.File_Loading_Please_Wait);
					}
				}
			} else {
                (imageSign.transform as RectTransform).sizeDelta = new Vector2(16, 16) * ratio;
                if (btnCloseFile != null)
                {
                    RectTransform btnCloseRect = btnCloseFile.GetComponent<RectTransform>();
                    if (btnCloseRect != null)
                    {
                        btnCloseRect.sizeDelta = new Vector2(16f, 16f) * ratio;
                        Vector2 anchor = btnCloseRect.anchoredPosition;
                        anchor.x = -10f;
                        btnCloseRect.anchoredPosition = anchor;
                    }
                    else { Debug.LogError(" ## Uni Output ## cls:FileTab func:OnSwitchFileValueChanged info: not found Recttransform Close File ! "); }
                }
                else { Debug.LogError(" ## Uni Output ## cls:FileTab func:OnSwitchFileValueChanged info: not found Button Close File ! "); }
				textTitle.fontSize = 12 * ratio;
                textTitle.color = new Color32(148, 184, 198, 255);
				textDirty.fontSize = 12 * ratio;
                textDirty.color = new Color32(148, 184, 198, 255);
            }
		}

       
        /// <summary>
        /// Blinks the check mark when OpenFile reports feedback whose ExistFile is this tab's file.
        /// </summary>
        public void StartItemBlink(object sender, OpenFileFeedbackEventArgs e)
        {
            if (e.ExistFile != null && file == e.ExistFile)
            {
                ItemBlink(Color.white, color, 0);
            }
        }

        /// <summary>
        /// Each call tweens toward toColor for one second and, until count reaches blinkCount,
        /// schedules the next call with colours swapped. From (white, color, 0): to color, to
        /// white, to color, to white, then stop at count 4. DOColor starts from the current colour,
        /// so fromColor is only used as the next target.
        /// </summary>
        private void ItemBlink(Color fromColor, Color toColor, int count)
        {
            if (_checkMark != null)
            {
                var tweener = _checkMark.DOColor(toColor, 1f);
                count++;
                if (count < blinkCount)
                {
                    tweener.OnComplete(()=>
                    {
                        ItemBlink(toColor, fromColor, count);
                    });
                }
            }
        }

        #endregion

        #region Click method

        /// <summary>
        /// A bound file closes through CloseFile and the tab waits for the close-completed event to
        /// destroy itself; a path-only tab closes by path and removes itself right away.
        /// </summary>
        private void OnBtnCloseFileClick()
		{
			if (file != null) {
				CloseFile.Close(file);
				PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_ClosePPT]);
			} else if (!string.IsNullOrEmpty(filePath)) {
				CloseFile.Close(filePath);
				DestroyImmediate(gameObject);
			}
		}

		#endregion

		#region External method

		/// <summary>
		/// Null is ignored. Title is refreshed first because it sets fileName, which RefreshItems
		/// measures, and the dirty state before RefreshItems for the same reason.
		/// </summary>
		public void SetFile(FileInstance file)
		{
			if (file != null) {
				if (this.file != file) {
					this.file = file;
				}
				RefreshTabTitle();
				RefreshTabDirtyNotify();
				RefreshFileSplit();
                RefreshSliderProgressState();
                RefreshItems();
			}
		}

        /// <summary>
        /// Same offsets as the switch handler: -3 for the current file, 0 otherwise.
        /// </summary>
        public void RefreshSliderProgressState()
        {
            if (file == FileManager.Instance.CurrentFile)
            {
                rectSliderProgress.anchoredPosition = new Vector2(rectSliderProgress.anchoredPosition.x, -3);
            }
            else
            {
                rectSliderProgress.anchoredPosition = new Vector2(rectSliderProgress.anchoredPosition.x, 0);
            }
        }

        /// <summary>
        /// Only stores the path; the title is not refreshed here.
        /// </summary>
        public void SetFilePath(string filePath)
		{
			this.filePath = filePath;
		}

		public string GetFilePath()
		{
			return filePath;
		}

		/// <summary>
		/// Replaces the hover tip with the full name so a truncated title stays readable, then
		/// updates the text and the adapter; the adapter is created in Awake, so this must not run
		/// before Awake.
		/// </summary>
		public void SetTabTitle(string fileName)
		{
			this.fileName = fileName;
            MouseHoverTip.RemoveMouseHoverTip(gameObject);
            MouseHoverTip.AddMouseHoverTip(gameObject, fileName, TextAnchor.MiddleLeft, true);
			if (textTitle != null) {
				textTitle.text = fileName;
			}
			textAdapter.SetTextContent(fileName);
		}

		public string GetTabTitle()
		{
			return fileName;
		}

		/// <summary>
		/// Shows or hides the bar and sets its value; callers pass 0 when hiding.
		/// </summary>
		public void SetProgress(bool showProgressBar, float progress)
		{
			sliderProgress.gameObject.SetActive(showProgressBar);
			sliderProgress.value = progress;
		}

		/// <summary>
		/// Changing isOn runs OnSwitchFileValueChanged, so setting true on a bound tab also makes
		/// its file current.
		/// </summary>
		public void SetTabCheckState(bool isOn)
		{
			if (toggleSwitchFile != null) {
				if (toggleSwitchFile.isOn != isOn) {
					toggleSwitchFile.isOn = isOn;
				}
			}
		}

		/// <summary>
		/// Reference comparison, not a path comparison.
		/// </summary>
		public bool CheckSameFile(FileInstance file)
		{
			return this.file == file;
		}

		#endregion

		#region Internal method

		/// <summary>
		/// The divider is hidden on the current tab, on the first tab, and on the tab right after
		/// the current one. Example: current index 2 hides it on tabs 0, 2 and 3 and shows it on
		/// tab 4.
		/// </summary>
		private void RefreshFileSplit()
		{
			if (transFileSplit != null) {
				if (file != null && file == FileManager.Instance.CurrentFile) {
					transFileSplit.gameObject.SetActive(false);
				} else {
					int tabIdx = FileManager.Instance.GetFileIndex(file);
					if (tabIdx == 0) {
						transFileSplit.gameObject.SetActive(false);
					} else {
						int switchIdx = FileManager.Instance.CurrentFileIndex;
						if (switchIdx == tabIdx - 1) {
							transFileSplit.gameObject.SetActive(false);
						} else {
							transFileSplit.gameObject.SetActive(true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Without a bound file the previous isDirty is shown unchanged.
		/// </summary>
		private void RefreshTabDirtyNotify()
		{
			if (textDirty != null) {
				if (file != null) {
					isDirty = FileManager.Instance.GetFileIsDirty(file);
				}
				rectTextDirty.gameObject.SetActive(isDirty);
			}
		}

		/// <summary>
		/// Prefers the file's own name, then the path's name without extension, so
		/// "slides/intro.pptx" gives "intro"; otherwise the title is empty.
		/// </summary>
		private void RefreshTabTitle()
		{
			string tabTitle = string.Empty;
			if (file != null) {
				if (!string.IsNullOrEmpty(file.FileName)) {
					tabTitle = file.FileName;
				} else if (!string.IsNullOrEmpty(file.FilePath)) {
					tabTitle = Path.GetFileNameWithoutExtension(file.FilePath);
				}
			}
			SetTabTitle(tabTitle);
		}

        /// <summary>
        /// The argument is only checked for being positive; the width is always normalMaxWidth
        /// times ScaleRatio, e.g. 190 × 2 = 380. The layout rebuild runs only on a change and
        /// updates rects before RefreshItems reads them.
        /// </summary>
        internal void AdaptSize(float fileTabMaxSize)
        {
            if (fileTabMaxSize > 0) {
                float minWidth = normalMaxWidth * ScreenResolutionHelper.ScaleRatio;
                float size = minWidth;
                if (size != recTrans.rect.width)
                {
                    recTrans.sizeDelta = new Vector2(size, recTrans.sizeDelta.y);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(recTrans);
                    RefreshItems();
                }
            }
        }

        /// <summary>
        /// Measures the title's preferred width with the title's own generation settings and
        /// compares the full row against the container width, then either lays everything out or,
        /// when short of space, gives width in order to the close button, sign, dirty text and
        /// finally the title.
        /// </summary>
        private void RefreshItems()
        {
            float totalWidth = 0;

            var textGenerator = new TextGenerator();
            var generationExtents = textTitle.GetGenerationSettings(Vector2.zero);
            float prefferedWidth = textGenerator.GetPreferredWidth(fileName, generationExtents);

            totalWidth += prefferedWidth;
            // Dirty text and sign count only if currently active, so their state from the previous
            // layout feeds the total.
            if (rectTextDirty.gameObject.activeSelf)
            {
                totalWidth += rectTextDirty.rect.width;
            }

            if (rectImageSign.gameObject.activeSelf)
            {
                totalWidth += rectImageSign.rect.width;
            }

            totalWidth += rectBtnCloseFile.rect.width; 
            // Adds the left offset before the sign (its x minus half its width) plus the 5-unit
            // gap after it.
            totalWidth += rectImageSign.anchoredPosition.x - rectImageSign.rect.width / 2 + 5;

            // Example: container 150, sign x 14 width 16 gives offset 6, leaving 144; close button
            // 16 leaves 128; a mark takes 16 plus 5, leaving 107; dirty text 10 leaves 97; a title
            // wanting 140 is clipped to 97.
            if (totalWidth > rectContainer.rect.width)
            { 
			    float contentWidth = rectContainer.rect.width;
                float otherWidths = rectImageSign.anchoredPosition.x - rectImageSign.rect.width / 2;
                contentWidth -= otherWidths;

                if (contentWidth >= rectBtnCloseFile.rect.width)
                {
                    rectBtnCloseFile.gameObject.SetActive(true);
                    contentWidth -= rectBtnCloseFile.rect.width;
                }
                else
                {
                    rectBtnCloseFile.gameObject.SetActive(false);
                }

                bool hasPadding = false;
                // The sign is considered only when a mark exists, and it takes the 5-unit gap with
                // it.
                if (isSetSign)
                {
                    if (contentWidth >= rectImageSign.rect.width)
                    {
                        rectImageSign.gameObject.SetActive(true);
                        hasPadding = true;
                        contentWidth -= rectImageSign.rect.width;
                        contentWidth -= 5;
                    }
                    else
                    {
                        rectImageSign.gameObject.SetActive(false);
                    }
                }
                if (isDirty)
                {
                    if (contentWidth >= rectTextDirty.rect.width)
                    {
                        rectTextDirty.gameObject.SetActive(true);
                        contentWidth -= rectTextDirty.rect.width;
                    }
                    else
                    {
                        rectTextDirty.gameObject.SetActive(false);
                    }
                }

                // The title gets at most its preferred width and is hidden when nothing remains.
                if(contentWidth > 0)
                {               
                    if (contentWidth >= prefferedWidth)
                    {
                        rectTextTitle.sizeDelta = new Vector2(prefferedWidth, rectTextTitle.sizeDelta.y);
                    }
                    else
                    {
                        rectTextTitle.sizeDelta = new Vector2(contentWidth, rectTextTitle.sizeDelta.y);
                    }
                    rectTextTitle.gameObject.SetActive(true);                
                }
                else
                {
                    rectTextTitle.gameObject.SetActive(false);
                }

                // The title starts after the sign plus the gap when the sign is shown, otherwise
                // at the sign's left edge.
                if (rectTextTitle.gameObject.activeSelf)
                {
                    if (hasPadding)
                    {
                        rectTextTitle.anchoredPosition = new Vector2(rectImageSign.anchoredPosition.x + rectImageSign.rect.width / 2 + 5, rectTextTitle.anchoredPosition.y);
                    }
                    else
                    {
                        rectTextTitle.anchoredPosition = new Vector2(rectImageSign.anchoredPosition.x - rectImageSign.rect.width / 2, rectTextTitle.anchoredPosition.y);
                    }
                }

                // The dirty text follows the title; with no title it takes the title's starting
                // position.
                if (rectTextDirty.gameObject.activeSelf)
                {
                    if (rectTextTitle.gameObject.activeSelf)
                    {
                        rectTextDirty.anchoredPosition = new Vector2(rectTextTitle.anchoredPosition.x + rectTextTitle.rect.width, rectTextDirty.anchoredPosition.y);
                    }
                    else if (hasPadding)
                    {
                        rectTextDirty.anchoredPosition = new Vector2(rectImageSign.anchoredPosition.x + rectImageSign.rect.width / 2 + 5, rectTextDirty.anchoredPosition.y);
                    }
                    else
                    {
                        rectTextDirty.anchoredPosition = new Vector2(rectImageSign.anchoredPosition.x - rectImageSign.rect.width / 2, rectTextDirty.anchoredPosition.y);
                    }
                }
            }
            else
            {
                // Everything fits: the title gets its full width and every piece is shown
                // according to the isDirty and isSetSign flags rather than its previous active
                // state.
                rectTextTitle.sizeDelta = new Vector2(prefferedWidth, rectTextTitle.sizeDelta.y);
                if (rectImageSign.gameObject.activeSelf)
                {
                    rectTextTitle.anchoredPosition = new Vector2(rectImageSign.anchoredPosition.x + rectImageSign.rect.width / 2 + 5, rectTextTitle.anchoredPosition.y);
                }
                else
                {
                    rectTextTitle.anchoredPosition = new Vector2(rectImageSign.anchoredPosition.x - rectImageSign.rect.width / 2, rectTextTitle.anchoredPosition.y);
                }
                textTitle.text = fileName;
                rectTextTitle.gameObject.SetActive(true);
                rectBtnCloseFile.gameObject.SetActive(true);
                rectTextDirty.anchoredPosition = new Vector2(rectTextTitle.anchoredPosition.x + rectTextTitle.rect.width, rectTextDirty.anchoredPosition.y);
                rectTextDirty.gameObject.SetActive(isDirty);
                rectImageSign.gameObject.SetActive(isSetSign);
            }
        }

        #endregion
    }

}
