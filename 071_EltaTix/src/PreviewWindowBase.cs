/*
 * Base for the resource preview window. It binds the title, label icons, buttons and info text to
 * paths under ResourcePreview, and on entry it hides the like button, shows a zero like count and
 * routes the full screen, like and insert buttons to virtual handlers.
 */
using ND3DPPTCommon.Extension;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    public class PreviewWindowBase : PreviewBase
    {
        [TransformBind("ResourcePreview/TitlePanel/NameText")]
        protected Text _titleText;
        [TransformBind("ResourcePreview/Content/LabelPanel/NewIcon")]
        protected Transform newIcon;
        [TransformBind("ResourcePreview/Content/LabelPanel/HotIcon")]
        protected Transform hotIcon;
        [TransformBind("ResourcePreview/Content/LabelPanel/EssenceIcon")]
        protected Transform essenceIcon;
        [TransformBind("ResourcePreview/Content/InfoPanel/OptPanel/FullScreenBtn")]
        protected Button fullScreenBtn;
        [TransformBind("ResourcePreview/Content/InfoPanel/OptPanel/LikedBtn")]
        protected Button likedBtn;
        [TransformBind("ResourcePreview/Content/InfoPanel/OptPanel/LikedBtn/Text")]
        protected Text likedBtnText;
        [TransformBind("ResourcePreview/Content/InfoPanel/OptPanel/InsertBtn")]
        protected Button insertBtn;
        [TransformBind("ResourcePreview/Content/InfoPanel/OptPanel/InsertBtn/Text")]
        protected Text _insertText;
        [TransformBind("ResourcePreview/Content/InfoPanel/LeftPanel/InfoText")]
        protected Text _infoText;
        


        protected override void OnEnter()
        {
            base.OnEnter();

            // The like button stays hidden, though its listener and text are still set up.
            likedBtn.gameObject.SetActive(false);

            fullScreenBtn.onClick.AddListener(OnFullScreenBtn);
            likedBtn.onClick.AddListener(OnLikedBtn);
            insertBtn.onClick.AddListener(OnInsertBtn);
            likedBtnText.text = string.Format("赞({0})", 0);
        }

        /// <summary>
        /// Empty by default; a subclass overriding these gives the buttons their action.
        /// </summary>
        protected virtual void OnFullScreenBtn()
        {
        }

        protected virtual void OnLikedBtn()
        {
        }

        protected virtual void OnInsertBtn()
        {
        }

    }
}
