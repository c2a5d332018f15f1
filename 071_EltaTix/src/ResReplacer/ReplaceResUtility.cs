/*
 * Maps a selection to the kind of resource it replaces, and shows a one-button notice dialog.
 * GetSelfTarget checks only the first item's runtime type, so a mixed list is classed by its head.
 * ShowAlertBox builds the dialog parameters and routes both its confirm button and its close
 * button to the same handler.
 */
using System;
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using SylaTec;

namespace EltaTix.ResReplacer
{
    /// <summary>
    /// 替换图片、视频、音频和文本时基于传入对象确定替换目标的类
    /// </summary>
    public static class ReplaceResUtility
    {
        public static ResReplacerTarget GetSelfTarget(List<BaseInstance> itemList)
        {
            // None is returned for a null or empty list, and for a first item of any type not
            // tested below.
            ResReplacerTarget target = ResReplacerTarget.None;

            if (null != itemList && itemList.Count > 0)
            {

                BaseInstance baseInstance = itemList[0];
                // The first matching test wins; e.g. a list starting with an ItemVideo yields
                // Video whatever follows it.
                if (baseInstance is _3DPPT_IMAGE.ItemImageComp)
                {
                    target = ResReplacerTarget.Image;
                }
                else if (baseInstance is PriviZo.MediaComponent.ItemVideo)
                {
                    target = ResReplacerTarget.Video;
                }
                else if (baseInstance is PriviZo.MediaComponent.ItemAudio)
                {
                    target = ResReplacerTarget.Audio;
                }
                else if(baseInstance is PriviZo.FlyingText3D.ItemText.ItemText)
                {
                    target = ResReplacerTarget.Text;
                }
            }
            return target;
        }
        public static void ShowAlertBox(string content)
        {
            // There is one Right button labelled with the confirm text and no spacing, and
            // pressing it or the close button both run CloseDlgMsgAlert.
            DlgAlertBox.CustomParam param = new DlgAlertBox.CustomParam()
            {
                buttonArr = new DlgAlertBox.ButtonType[]{DlgAlertBox.ButtonType.Right },
                buttonTextArr = new string[] { MultiLanguageDef.Common_Confirm },
                buttonClickActionArr = new System.Action[] { CloseDlgMsgAlert },
                buttonSpacing = 0f,
                centerText = content,
                OnCloseButtonClickAction = CloseDlgMsgAlert,
                titleText = MultiLanguageDef.COMMON_NOTIFY
            };
            DlgAlertBox.CustomShow(param);
        }
        private static void CloseDlgMsgAlert()
        {
            UIManager.Instance.Close<DlgMsgAlert>();
        }
    }
}
