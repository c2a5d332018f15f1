/*
 * Shows a dialog with details of a parse report over the editor and blocks editor interaction
 * while it is open. OnEnter finds every child under "Image", sets up localized labels, wires four
 * buttons and adds a ReportShowPanel to "ShowPanel". It then calls Shield, which saves and turns
 * off shortcuts, file dragging, gizmos and selection, and sizes the background to the screen.
 * Close and Cancel report to ParseReportStatistic with true or false. Confirm first applies the
 * panel's font and animation replacements. Each of these three ends in CloseView, and OnExit
 * undoes Shield with the states it saved.
 */
using Autofac;
using BasicOperation;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgparsereportdetail.ab", Single = true)]
    class DlgParseReportDetail : DlgModelBase
    {
        /// <summary>
        /// Added to the "ShowPanel" child in OnEnter; Confirm calls its ReplaceFont and ReplaceAnim
        /// before closing.
        /// </summary>
        private ReportShowPanel _reportView;
        private RectTransform _bgImg;

        /// <summary>
        /// The designed height, read once before any resize so that each resize clamps against it
        /// rather than against an already shrunk value.
        /// </summary>
        private float _bgImgHeight;

        /// <summary>
        /// Saved by Shield so that UnShield turns these two settings back on only if they were on
        /// when the dialog opened.
        /// </summary>
        private bool _gizmoISDrawBoxLineEnabled;
        private bool _gizmoDragEnabled;

        protected override void OnEnter()
        {
            base.OnEnter();

            // If "Image" is missing or is not a RectTransform, the cast yields null and every
            // following step that uses _bgImg throws.
            _bgImg = transform.Find("Image") as RectTransform;
            // Must be read before OnRectTransformDimensionsChange writes sizeDelta, or the clamp
            // would start from a shrunk height.
            _bgImgHeight = _bgImg.sizeDelta.y;

            _bgImg.gameObject.AddComponent<FormBounce>();
            _bgImg.gameObject.AddComponent<CanvasGroup>();
            transform.AddComponent<FormBounce>();
            _bgImg.Find("Title").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("ParseReport_DetailTitle");

            Button closeBtn = _bgImg.Find("CloseBtn").GetComponent<Button>();
            closeBtn.onClick.AddListener(() =>
            {
                // The close button reports true and the cancel button reports false; both then run
                // the same CloseView.
                ParseReportStatistic.CloseReportDetail(true);
                CloseView();
            });

            Button cancelBtn = _bgImg.Find("CancelBtn").GetComponent<Button>();
            cancelBtn.transform.Find("Text").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("Common_Cancel");
            cancelBtn.onClick.AddListener(() =>
            {
                ParseReportStatistic.CloseReportDetail(false);
                CloseView();
            });

            Button sureBtn = _bgImg.Find("SureBtn").GetComponent<Button>();
            sureBtn.transform.Find("Text").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("Common_Confirm");
            sureBtn.onClick.AddListener(SureBtnOnClick);

            Button uploadBtn = _bgImg.Find("UploadBtn").GetComponent<Button>();
            uploadBtn.transform.Find("Text").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("ParseReport_UploadPPT");
            uploadBtn.onClick.AddListener(UploadFile);

            Transform showPanel = _bgImg.Find("ShowPanel");
            this._reportView = showPanel.gameObject.AddComponent<ReportShowPanel>();
            this.Shield();
            // Called directly so the dialog fits the current screen at once; Unity also calls it
            // whenever the RectTransform's dimensions change.
            this.OnRectTransformDimensionsChange();
        }

        protected override void OnExit()
        {
            base.OnExit();
            UnShield();
        }

        private void OnRectTransformDimensionsChange()
        {
            int y = Screen.height;
            // Clamps the background height to the screen height and offsets it by half the
            // difference. For example, with height 900 and screen 1080, the height stays 900 and
            // the y offset is (900 - 1080) / 2 = -90; with screen 720, the height becomes 720 and
            // the offset is 0.
            float height = Mathf.Min(_bgImgHeight, y);

            _bgImg.sizeDelta = new Vector2(_bgImg.sizeDelta.x, height);
            _bgImg.anchoredPosition = new Vector2(_bgImg.anchoredPosition.x, (int)((height - y) / 2));
        }

        private void SureBtnOnClick()
        {
            // Font replacement runs before animation replacement, and both run before the
            // statistic is recorded and the dialog closes.
            this._reportView.ReplaceFont();
            this._reportView.ReplaceAnim();
            ParseReportStatistic.Sure();
            CloseView();
        }

        private void CloseView()
        {
            UIManager.Instance.Close(this);
            // Runs after the dialog is closed and needs a current file with fileData; otherwise
            // this throws and the report view and upload queue are not cleared.
            string fileId = GalroRo.FileManager.Instance.CurrentFile.fileData.Id;
            var manager = Autofac.DependencyInjection.Container.Resolve<ParseReportManager>();
            manager.CloseReportView(fileId);

            DlgUploadPPT.ClearUploadQueue();
        }

        private void UploadFile()
        {
            // Opens the upload dialog on top; this dialog stays open and shielded.
            UIManager.Instance.Open<DlgUploadPPT>();
        }

        /// <summary>
        /// 脱敏
        /// </summary>
        private void Shield()
        {
            // Both are restored in UnShield through Init and Register.
            ShortcutKeysManager.Instance.Release();
            DragFile.Release();
            _gizmoISDrawBoxLineEnabled = SelectionManager.Instance.ISDrawBoxLineEnabled;
            if (_gizmoISDrawBoxLineEnabled)
            {
                SelectionManager.Instance.ISDrawBoxLineEnabled = false;
            }
            _gizmoDragEnabled = OperationManager.Instance.DragEnabled;
            if (_gizmoDragEnabled)
            {
                OperationManager.Instance.DragEnabled = false;
            }
            // Gizmo interaction and object selection are turned off without checking their state,
            // and UnShield turns them on in the same unconditional way.
            MonoSingletonBase<EasyGizmoManager>.Instance.InteractableAllGizmo2D(false);
            MonoSingletonBase<EditorObjectSelection>.Instance.SetEnabled(false);
        }

        /// <summary>
        /// 取消脱敏
        /// </summary>
        private void UnShield()
        {
            // Undoes Shield step by step; the two saved flags decide whether box lines and
            // dragging are turned back on.
            ShortcutKeysManager.Instance.Init();
            DragFile.Register();
            if (_gizmoISDrawBoxLineEnabled)
            {
                SelectionManager.Instance.ISDrawBoxLineEnabled = true;
            }
            if (_gizmoDragEnabled)
            {
                OperationManager.Instance.DragEnabled = _gizmoDragEnabled;
            }
            MonoSingletonBase<EasyGizmoManager>.Instance.InteractableAllGizmo2D(true);
            MonoSingletonBase<EditorObjectSelection>.Instance.SetEnabled(true);
        }
    }
}
