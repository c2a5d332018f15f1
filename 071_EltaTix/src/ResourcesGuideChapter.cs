/*
 * Prompt dialog shown when no chapter is chosen for the resource list. It fills its fixed texts,
 * closes itself from the close button and forwards the go-to button to OnOpenChapterAction. A
 * CalcCornerPos component pins it to the right side of the open DlgEduResList.
 */
using System;
using ND3DPPTCommon.Extension;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 资源制作列表页面-无章节提示界面
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "ResourcesListNoChapterSelect.prefab")]
    public class ResourcesGuideChapter : DlgModelBase
    {
        [TransformBind("Title/Title", typeof(Text))]
        private Text _titleText = null;
        [TransformBind("Title/BtnClose", typeof(Button))]
        private Button _closeBtn = null;
        [TransformBind("DataPanel/Text1", typeof(Text))]
        private Text _infoText1 = null;
        [TransformBind("DataPanel/Text2", typeof(Text))]
        private Text _infoText2 = null;
        [TransformBind("DataPanel/goselect", typeof(Button))]
        private Button _goToBtn = null;
        [TransformBind("DataPanel/goselect/Text", typeof(Text))]
        private Text _goToBtnText = null;

        /// <summary>
        /// 跳转到选择章节页面
        /// </summary>
        public Action OnOpenChapterAction { get; set; }

        protected override void OnEnter()
        {
            base.OnEnter();
            // The text and button fields are filled from their TransformBind paths here, which the
            // text assignments and listeners below rely on.
            UiBind.AutoSetField(this, transform);
            _titleText.text = "教育资源";
            _infoText1.text = "请选择章节";
            _infoText2.text = "以便我们更精准的为您推荐教育资源";
            _goToBtnText.text = "去选择";
            _closeBtn.onClick.AddListener(() =>
            {
                UIManager.Instance.Close<ResourcesGuideChapter>();
            });
            _goToBtn.onClick.AddListener(() =>
            {
                OnOpenChapterAction?.Invoke();
            });
            // Adds CalcCornerPos only when it is missing, so re-entering does not stack several
            // components.
            if (!gameObject.GetComponent<CalcCornerPos>())
            {
                gameObject.AddComponent<CalcCornerPos>();
            }

            // The target is read from DlgEduResList without a null check, so that dialog has to be
            // open when this one enters.
            var pageViewList = UIManager.Instance.GetExistDlg<DlgEduResList>();
            CalcCornerPos calcCornerPos = gameObject.GetComponent<CalcCornerPos>();
            calcCornerPos.LeftRight = LeftRight.Right;
            calcCornerPos.Target = pageViewList.GetComponent<RectTransform>();
        }

        /// <summary>
        /// 设置标题
        /// </summary>
        /// <param name="title"></param>
        public void SetTitle(string title)
        {
            // A null or empty title leaves the current title in place.
            if (!string.IsNullOrEmpty(title))
                _titleText.text = title;
        }


    }
}
