/*
 * Shows a dialog that takes a title and a list of existing UI items, moves the items into its
 * scroll content, and closes itself through the UI manager's close button.
 */
using System.Collections.Generic;
using ND3DPPTCommon;
using ND3DPPTCommon.Extension;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "ResourcesSubList.prefab")]
    public class ResourcesSubListView : DlgModelBase
    {
        [TransformBind("Title/Title", typeof(Text))] private Text _titleText;
        [TransformBind("Title/BtnClose", typeof(Button))] private Button _closeBtn;
        [TransformBind("DataPanel/Scroll View/Viewport/Content", typeof(RectTransform))] private RectTransform _containerTr;

        protected override void OnEnter()
        {
            base.OnEnter();
            // Assigns the TransformBind fields from their child paths; it must run before the
            // listener line, since nothing else here sets _closeBtn.
            UiBind.AutoSetField(this, transform);
            _closeBtn.onClick.AddListener(() =>
            { UIManager.Instance.Close<ResourcesSubListView>(); });
        }
        
        /// <summary>
        /// Call after OnEnter, because _titleText and _containerTr are null until bound.
        /// </summary>
        public void SetData(string title, List<RectTransform> items)
        {
            _titleText.text = title;
            
            foreach (var item in items)
            {
                // Passing false keeps each item's local layout values instead of its world
                // position.
                item.SetParent(_containerTr, false);
            }
        }
    }
}
