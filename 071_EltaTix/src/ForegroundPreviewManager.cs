/*
 * Runs a preview mode in which one foreground decoration is tried on every page of the current
 * file, and the pages' earlier foregrounds can be put back afterwards. OnEnterPreviewState records
 * each page's parsed foreground in _oriForegrounds, hides the editing dialogs, opens the preview
 * dialog, and disables every ViewCanvasComp after saving its enabled flag.
 * SetCurrPreviewForeground applies the chosen foreground to all pages. OnApplyForeground and
 * SetApplyOriForegrounds overwrite the recorded originals, and ClearPreviewForeground restores
 * them. OnExitPreviewState reverses the UI changes and runs by itself when the state machine
 * enters Play.
 */
using System;
using System.Collections.Generic;
using ForegroundComponent;
using GalroRo;
using SylaTec;
using PriviZo.DragFile;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

using UnityEngine;
using Autofac;
using BasicOperation;
using CanvasPlugin;
using PriviZo.ThreeDChart;
using CameraManager = SylaTec.CameraManager;

namespace EltaTix
{
    /// <summary>
    /// 前景预览管理器
    /// </summary>
    [Register(Singleton = true)]
    public class ForegroundPreviewManager
    {
        /// <summary>
        /// key 页 value 前景数据
        /// </summary>
        private Dictionary<PageInstance, ForegroundDecorationData> _oriForegrounds =
            new Dictionary<PageInstance, ForegroundDecorationData>();

        /// <summary>
        /// Resolved in Init; every apply and clear call goes through it, so Init must run before
        /// preview is used.
        /// </summary>
        private ForegroundControl _foregroundControl;

        private ForegroundDecoration _currPreviewForeground;

        /// <summary>
        /// Guards entry and exit so each runs its setup only once per preview session.
        /// </summary>
        private bool _previewState = false;

        //记录预览状态的ViewCanvasComp 恢复预览状态的对应状态值
        private readonly Dictionary<ViewCanvasComp, bool> _viewCanvasCompDict = new Dictionary<ViewCanvasComp, bool>();
        public ForegroundDecoration CurrPreviewForeground
        {
            get
            {
                return _currPreviewForeground; 
            }
            set
            {
                _currPreviewForeground = value;
            }
        }

        public bool PreviewState
        {
            get { return _previewState; }
            set { _previewState = value; }
        }

        public void Init()
        {
            _foregroundControl = DependencyInjection.Container.Resolve<ForegroundControl>();
            // Removing the handler before adding it keeps a single subscription when Init runs
            // more than once.
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransitionChanged;
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransitionChanged;
        }

        public void Release()
        {
            // Drops the recorded originals without restoring them to the pages, unlike
            // ClearPreviewForeground.
            PreviewState = false;
            _currPreviewForeground = null;
            _oriForegrounds.Clear();
        }

        /// <summary>
        /// 设置当前预览的前景
        /// </summary>
        /// <param name="foreground"></param>
        public void SetCurrPreviewForeground(ForegroundDecoration foreground)
        {
            // The foreground is stored even when the file is missing or has no pages.
            CurrPreviewForeground = foreground;
            var file = FileManager.Instance.CurrentFile;
            if (file != null)
            {
                if (file.PageCount == 0)
                {
                    return;
                }
                
                // Collects pages 0 to PageCount-1 so the preview covers the whole file.
                List<PageInstance> pages = new List<PageInstance>();
                for (int j = 0; j < file.PageCount; j++)
                {
                    var page = file.GetPage(j);
                    pages.Add(page);
                }

                SetPreviewForeground(foreground, pages);
            }
            else
            {
                Debug.LogError($" ## Uni Output ## cls:ForegourndPreviewMgr func:SetCurrPreviewForeground info: file not exist !! ");
            }
        }

        public void OnApplyForeground(ForegroundDecoration foreground, List<PageInstance> pages)
        {
            // Outside preview nothing is recorded, so the call has no effect.
            if (PreviewState)
            {
                for (int j = 0; j < pages.Count; j++)
                {
                    PageInstance page = pages[j];
                    // Only pages recorded at preview entry are updated, and the new data becomes
                    // what the reset restores, so the applied foreground is kept after preview
                    // ends. Example: with pages A and B recorded and the foreground applied to A
                    // only, only A's original is replaced.
                    if (_oriForegrounds.ContainsKey(page))
                    {
                        _oriForegrounds[page] = foreground.Data;
                    }
                }

                // Reapplies the preview across all pages of the current file.
                SetCurrPreviewForeground(foreground);

            }
        }

        /// <summary>
        /// 设置预览状态 -- 应用前景
        /// </summary>
        /// <param name="foreground"></param>
        /// <param name="pages"></param>
        private void SetPreviewForeground(ForegroundDecoration foreground, List<PageInstance> pages)
        {
            for (int j = 0; j < pages.Count; j++)
            {
                PageInstance page = pages[j];
                var parseForegroundData = ForegroundControl.ParseForegroundData(page);
                // A page whose parsed data is null triggers no download call.
                if (parseForegroundData != null)
                {
                    _foregroundControl.DownloadAndApplyForeground(foreground, pages);
                }
            }
        }


        /// <summary>
        /// 清除所有的预览前景
        /// </summary>
        public void ClearPreviewForeground()
        {
            // Restores first and clears afterwards, because the reset reads each page's recorded
            // data.
            ResetOriForegrounds();
            _oriForegrounds.Clear();
        }

        /// <summary>
        /// 重载所有页的原始前景
        /// </summary>
        public void ResetOriForegrounds()
        {
            // Pages recorded with null data only lose their preview foreground; the others get
            // their recorded foreground back.
            foreach (var p in _oriForegrounds)
            {
                ClearPreviewForeground(_oriForegrounds[p.Key], p.Key);
            }
        }

        public void SetApplyOriForegrounds(ForegroundDecorationData foregroundData,List<PageInstance> pages)
        {
            for (int j = 0; j < pages.Count; j++)
            {
                // Pages not recorded at preview entry are ignored.
                if (_oriForegrounds.ContainsKey(pages[j]))
                {
                    _oriForegrounds[pages[j]] = foregroundData;
                }
            }
        }
        
        private void ClearPreviewForeground(ForegroundDecorationData foregroundData, PageInstance page)
        {
            // The page is cleared first, so a null original leaves it with no foreground.
            _foregroundControl.ClearForeground(page);
            if (foregroundData!=null)
            {
                var manager = DependencyInjection.Container.Resolve<ForegroundManager>();
                var fileIns=FileManager.Instance.GetFileByPage(page);
                List<PageInstance> pages = new List<PageInstance>
                {
                    page
                };
                // ForegroundManager turns the stored data back into a decoration, which is applied
                // to a list holding only this page.
                _foregroundControl.DownloadAndApplyForeground(manager.GetForegroundDecoration(foregroundData),pages);
            }
        }


      /// <summary>
      /// 进入状态的准备
      /// </summary>
      public void OnEnterPreviewState(ForegroundDecoration data)
      {
          // Repeated calls while preview is active are ignored, which keeps each page from being
          // added to the record twice.
          if (!PreviewState)
          {
            PreviewState = true;
            // Any failure in the UI and page setup is logged, and the canvas components are still
            // disabled after the catch.
            try
            {
                // Turns off object selection, chart editing and 2D gizmos and clears the
                // selection, so the scene can't be edited while previewing.
                EditorObjectSelection.Instance.SetEnabled(false);
                ChartConfig.IsEdit = false;
                SelectionManager.Instance.ClearSelection();
                OperationManager.Instance.Is2DGizmoInteractable = false;
                UIManager.Instance.ShowDlg<DlgMain>(false);
                UIManager.Instance.ShowDlg<DlgForeground>(false);
                    // The preview dialog receives the foreground only after the originals are
                    // recorded.
                    DlgForegroundPreview dlg = UIManager.Instance.Open<DlgForegroundPreview>();
                    
                    var file = FileManager.Instance.CurrentFile;
                    if (file != null)
                    {
                        for (int j = 0; j < file.PageCount; j++)
                        {
                            var page = file.GetPage(j);
                            var parseForegroundData = ForegroundControl.ParseForegroundData(page);
                            ForegroundDecorationData foregroundData = null;
                            // A page without parsed data or a "Foreground" entry is recorded as null;
                            // a non-matching value becomes null through the "as" cast.
                            if (parseForegroundData != null && parseForegroundData.ContainsKey("Foreground"))
                            {
                                foregroundData = parseForegroundData["Foreground"] as ForegroundDecorationData;
                            }
                            // Every page gets an entry, null included, so the later reset visits
                            // each page.
                            _oriForegrounds.Add(page, foregroundData);
                        }
                    }
                 dlg.SetItem(data);

                 UIManager.Instance.Close<DlgTextReplacer>();
                DragFileManager.Instance.SetDragState(false);
                // The assistant menu closes only while the role camera object is active.
                if(AIManager.Instance.RoleCamera!=null && AIManager.Instance.RoleCamera.gameObject.activeSelf)
                {
                    UIManager.Instance.Close<DlgAIAssistantMenu>();
                }
                }
            catch (Exception exception)
            {
                LogHelper.LogError(exception,"");                
            }
            DisableViewCanvaComps();
          }
      }

      /// <summary>
      /// 退出状态的还原
      /// </summary>
      public void OnExitPreviewState()
      {
          // Does nothing unless preview is active.
          if (PreviewState)
          {
            PreviewState = false;
            try
            {
                EditorObjectSelection.Instance.SetEnabled(true);
                ChartConfig.IsEdit = true;
                SelectionManager.Instance.ClearSelection();
                OperationManager.Instance.Is2DGizmoInteractable = true;
                DragFileManager.Instance.SetDragState(true);
                UIManager.Instance.Close<DlgForegroundPreview>();

                // The editing dialogs come back only in Edit state; leaving for Play keeps them
                // hidden.
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
                {
                    UIManager.Instance.ShowDlg<DlgMain>(true);
                    UIManager.Instance.ShowDlg<DlgForeground>(true);
                }
             }
            catch (Exception exception)
            {
                LogHelper.LogError(exception,"");                
            }
            // Restores the saved enabled flags first; the camera branches below then override the
            // flags on the cameras' own components.
            RestoreViewCanvaComps();
            // With the role camera active, only its ViewCanvasComp stays on and the main and
            // foreground cameras' components are turned off. Otherwise the main and foreground
            // cameras' components are turned on.
            if(AIManager.Instance.RoleCamera != null && AIManager.Instance.RoleCamera.gameObject.activeSelf)
            {
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
                {
                    UIManager.Instance.Open<DlgAIAssistantMenu>();
                }
                AIManager.Instance.RoleCamera.GetComponent<ViewCanvasComp>().enabled = true;
                CameraManager.MainCamera.GetComponent<ViewCanvasComp>().enabled = false;
                var foregroundControl = DependencyInjection.Container.Resolve<ForegroundControl>();
                foregroundControl.ForegroundCamera.GetComponent<ViewCanvasComp>().enabled = false;
            }
            else
            {
                CameraManager.MainCamera.GetComponent<ViewCanvasComp>().enabled = true;
                var foregroundControl = DependencyInjection.Container.Resolve<ForegroundControl>();
                foregroundControl.ForegroundCamera.GetComponent<ViewCanvasComp>().enabled = true;
            }
          }
      }

      private void DisableViewCanvaComps()
        {
            // Covers the components on active objects in the scene. The indexer overwrites an
            // existing key, so a component recorded twice keeps its latest flag instead of
            // throwing.
            ViewCanvasComp[] viewCanvasComps =UnityEngine.Object.FindObjectsOfType<ViewCanvasComp>();
            for (int i = 0; i < viewCanvasComps.Length; i++)
            {
                var view = viewCanvasComps[i];
                _viewCanvasCompDict[view] = view.enabled;
                view.enabled = false;
            }
        }

        private void RestoreViewCanvaComps()
        {
            foreach (var viewCanvasComp in _viewCanvasCompDict)
            {
                // Components destroyed during preview compare equal to null in Unity and are
                // skipped.
                if (viewCanvasComp.Key!=null)
                    viewCanvasComp.Key.enabled = viewCanvasComp.Value;
            }
            // Cleared so the next preview session starts with a fresh record.
            _viewCanvasCompDict.Clear();
        }

        private void OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            // Only a switch into Play ends preview; None and Edit leave it as it is.
            switch (e.CurState)
            {
                case FSMStateEnum.None:
                    break;
                case FSMStateEnum.Play:
                    OnExitPreviewState();
                    break;
                case FSMStateEnum.Edit:
                    break;
                 default:break;
            }
        }
    }
}
