/*
 * A modal page that introduces new features. OnEnter wires the close and complete buttons to the
 * same handler, attaches a NewFeatureScrollList to "Scroll View", and shields GuideManager until
 * OnExit unshields it. SetData passes the feature list on to that scroll list, so it must be
 * called after OnEnter. Either button closes the page first and then raises onComplete.
 */
using System.Collections.Generic;
using DG.Tweening;
using SylaTec;
using QUASABEX.MediaPlayer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 新功能引导页
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/NewFeatureGuide.ab")]
    internal class NewFeatureGuide : DlgModelBase
    {
        /// <summary>
        /// 完成回调
        /// </summary>
        public event System.Action onComplete;
        private NewFeatureScrollList _scrollList;

        protected override void OnEnter()
        {
            base.OnEnter();
            Transform root = transform.Find("BG");
            var closeBtn = root.Find("CloseBtn").GetComponent<Button>();
            closeBtn.onClick.AddListener(CompleteBtnOnClick);
            var completeBtn = root.Find("CompleteBtn").GetComponent<Button>();
            completeBtn.onClick.AddListener(CompleteBtnOnClick);
            _scrollList = root.Find("Scroll View").AddComponent<NewFeatureScrollList>();
            // Paired with UnShield in OnExit.
            GuideManager.Instance.Shield();
        }

        protected override void OnExit()
        {
            base.OnExit();
            GuideManager.Instance.UnShield();
        }

        void CompleteBtnOnClick()
        {
            CloseSelf();
            onComplete?.Invoke();
        }

        public void SetData(List<NewFeatureData> datas)
        {
            _scrollList.SetDataList(datas);
        }
    }
}
