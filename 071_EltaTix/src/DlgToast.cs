/*
 * Shows a short text toast, holds it for 1.5 s, fades it out and then closes the dialog. ShowToast
 * opens the dialog, after which ShowToastPanel sets the text, resets full opacity and starts the
 * fade task. A toast shown during a fade stops the old task and restarts the timing. The dialog
 * hides itself while a page snap tail or a snapshot runs and reappears when that completes; it
 * subscribes to those events in OnEnter and unsubscribes in OnExit.
 */
using ND3DPPTCommon;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using PriviZo;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgtoast.ab")]
    public class DlgToast : DlgBase
    {
        /// <summary>
        /// The instance returned by the last ShowToast call; DoFadeOut closes this one and then
        /// clears it.
        /// </summary>
        private static DlgToast dlgToast;

        /// <summary>
        /// The running fade, which is stopped by a new toast and by OnExit.
        /// </summary>
        private Task task;
        private RectTransform rectTransContainer;
        private Image imageBackground;
        private Image imageIcon;
        private Text textTip;

        protected override void OnEnter()
        {
            base.OnEnter();
            rectTransContainer = this.transform.Find("Container") as RectTransform;
            imageBackground = rectTransContainer.GetComponent<Image>();
            imageIcon = rectTransContainer.Find("Icon").GetComponent<Image>();
            textTip = rectTransContainer.Find("Tip").GetComponent<Text>();
            // A Canvas with overrideSorting and order 1 lets the toast sort above canvases left at
            // order 0.
            var canvas = gameObject.GetOrAddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 1;
            // This is only a starting position; Start and every size change recentre the
            // container.
            rectTransContainer.anchoredPosition = Vector2.zero;
            PageViewShowControl.Instance.OnSnapTailStartEvent += Instance_OnSnapTailStart;
            PageViewShowControl.Instance.OnSnapTailCompletedEvent += Instance_OnSnapTailCompleted;
            PriviZo.Snapshot.SnapshotManager.Instance.OnSnapshotStart += Instance_OnSnapshotStart;
            PriviZo.Snapshot.SnapshotManager.Instance.OnSnapshotCompeleted += Instance_OnSnapshotCompeleted;
        }

        protected override void OnExit()
        {
            base.OnExit();
            if (task != null)
            {
                task.Stop();
                task = null;
            }
            PageViewShowControl.Instance.OnSnapTailStartEvent -= Instance_OnSnapTailStart;
            PageViewShowControl.Instance.OnSnapTailCompletedEvent -= Instance_OnSnapTailCompleted;
            PriviZo.Snapshot.SnapshotManager.Instance.OnSnapshotStart -= Instance_OnSnapshotStart;
            PriviZo.Snapshot.SnapshotManager.Instance.OnSnapshotCompeleted -= Instance_OnSnapshotCompeleted;
        }

        protected override void Start()
        {
            base.Start();
            AdaptScreenCenter();
        }

        private void OnRectTransformDimensionsChange()
        {
            AdaptScreenCenter();
        }

        /// <summary>
        /// Offsets the container by half the spare screen space, truncated to whole pixels. For
        /// example, a 1920x1080 screen with a 400x100 container gives (760, -490); the negative y
        /// moves it downward.
        /// </summary>
        void AdaptScreenCenter()
        {
            int w = (Screen.width - (int)rectTransContainer.rect.width) / 2;
            int h = (Screen.height - (int)rectTransContainer.rect.height) / 2;
            rectTransContainer.anchoredPosition = new Vector2(w, -h);
        }

        public static void ShowToast(string tip)
        {
            dlgToast = UIManager.Instance.Open<DlgToast>();
            dlgToast.ShowToastPanel(tip);
        }

        private void ShowToastPanel(string tip)
        {
            textTip.text = tip;
            if (task != null)
            {
                task.Stop();
                task = null;
            }
            // Alpha goes back to 1 because a fade that was stopped may have left these partly
            // transparent.
            imageBackground.color = new Color(imageBackground.color.r, imageBackground.color.g, imageBackground.color.b, 1f);
            imageIcon.color = new Color(imageIcon.color.r, imageIcon.color.g, imageIcon.color.b, 1f);
            textTip.color = new Color(textTip.color.r, textTip.color.g, textTip.color.b, 1f);
            // Rebuilds the layout now, so the container's size already matches the new text in
            // this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransContainer);
            task = Task.CreateTask(DoFadeOut(), true);
        }

        /// <summary>
        /// Alpha drops by 0.1 before each 0.1 s wait, so 0.9 first shows 1.6 s in. The loop ends
        /// once alpha falls below zero, roughly another second later.
        /// </summary>
        private IEnumerator DoFadeOut()
        {
            yield return new WaitForSeconds(1.5f);
            float alpha = 1;
            float step = 0.1f;
            while (alpha >= 0)
            {
                alpha -= step;
                yield return new WaitForSeconds(0.1f);

                imageBackground.color = new Color(imageBackground.color.r, imageBackground.color.g, imageBackground.color.b, alpha);
                imageIcon.color = new Color(imageIcon.color.r, imageIcon.color.g, imageIcon.color.b, alpha);
                textTip.color = new Color(textTip.color.r, textTip.color.g, textTip.color.b, alpha);
            }
            // Closes the dialog through the static reference and then clears all fade state.
            UIManager.Instance.Close(dlgToast);
            dlgToast = null;
            task = null;
        }

        /// <summary>
        /// Hides the toast while a snap tail runs; the completed handler below shows it again.
        /// </summary>
        private void Instance_OnSnapTailStart()
        {
            if(transform != null){
                transform.gameObject.SetActive(false);
            }
        }

        private void Instance_OnSnapTailCompleted()
        {
            if(transform != null){
                transform.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The snapshot pair hides and shows the toast the same way around a snapshot.
        /// </summary>
        private void Instance_OnSnapshotStart(object sender, PriviZo.Snapshot.SnapshotEventArgs e)
        {
            if(transform != null){
                transform.gameObject.SetActive(false);
            }
        }

        private void Instance_OnSnapshotCompeleted(object sender, PriviZo.Snapshot.SnapshotEventArgs e)
        {
            if(transform != null){
                transform.gameObject.SetActive(true);
            }
        }
    }
}
