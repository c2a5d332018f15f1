/*
 * Builds an invisible full-screen blocker that catches pointer input behind modal dialog content.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace EltaTix
{
    public static class UIHelper
    {
        /// <summary>
        /// 创建一个全屏的透明的Image,增加遮挡功能,用于模态对话框
        /// </summary>
        public static GameObject CreateBlocker(Transform trans, UnityAction action = null)
        {
            GameObject blockObj = null;

            // A null parent creates nothing and returns null.
            if (trans != null)
            {
                blockObj = new GameObject("Blocker");
                RectTransform rect_Blocker = blockObj.AddComponent<RectTransform>();
                rect_Blocker.SetParent(trans, false);
                // As the first child it draws beneath its siblings, so the dialog stays clickable
                // while everything else is covered.
                rect_Blocker.SetAsFirstSibling();
                blockObj.AddComponent<FullScreenArea>();
                var image = blockObj.AddComponent<Image>();
                image.color = Color.clear;

                // Without an action, clicks on the blocker are swallowed with no response.
                if (action != null)
                {
                    var btn = blockObj.AddComponent<Button>();
                    btn.onClick.AddListener(action);
                }
            }
            return blockObj;
        }
    }
}
