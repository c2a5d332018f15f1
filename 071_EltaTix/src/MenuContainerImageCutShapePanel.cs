/*
 * Builds the vertical image-cut shape menu panel. Create makes the root with a background Image
 * and size-to-content fitting, and SetPosition(Transform) parents it under an anchor and shifts it
 * to the anchor's right. CreateMenu creates each item under the root and then calls
 * AutoSetPosition, which keeps it on screen and flips it to the left on right overflow.
 * AutoSetPosition reads the anchor's width in the overflow branch, so the anchor should be set
 * before CreateMenu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EltaTix;
using SylaTec;

namespace EltaTix
{
    class MenuContainerImageCutShapePanel : MenuVerticalContainer
    {
        /// <summary>
        /// Internal, so other classes in this assembly can reach the panel root.
        /// </summary>
        internal GameObject Obj;
        private List<MenuItem> elementList = new List<MenuItem>();
        private RectTransform MenuContainerImageCutShapePanelTran = null;

        public override GameObject Create()
        {
            Obj = base.Create();

            SetParameter(Obj, "ImageCutShapePanel");
            
            Obj.AddComponent<Image>();

            ContentSizeFitter contentSize = Obj.GetComponent<ContentSizeFitter>();
            contentSize.verticalFit = ContentSizeFitter.FitMode.PreferredSize;//PreferredSize设置控制从容器内部撑开自己
            contentSize.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;//PreferredSize设置控制从容器内部撑开自己

            return Obj;
        }

        public override void CreateMenu(List<MenuItem> list)
        {
            if (list != null && list.Count > 0)
            {
                // Keeps the caller's list itself; items are not width-adapted here.
                elementList = list;

                for (int i = 0; i < list.Count; i++)
                {
                    GameObject gm = list[i].Create();
                    if (gm != null)
                    {
                        gm.transform.SetParent(Obj.transform);

                        gm.transform.localPosition = Vector3.zero;
                        gm.transform.localScale = Vector3.one;
                    }
                    else
                    {
                        Debug.LogError("##  Cs: "+ GetType().Name + " ,func: " + "CreateMenu" + " ,Error: gameobject is null  ##");
                    }


                }
            }
            else
            {
                Debug.LogError("##  Cs: " + GetType().Name + " ,func: " + "CreateMenu" + " ,Error: list is null  ##");
            }

            // Runs even when the list was null or empty.
            AutoSetPosition();
        }

        public void SetPosition(Vector3 position)
        {
            (Obj.transform as RectTransform).anchoredPosition3D = position;
        }

        public override void SetPosition(Transform trans)
        {
            // Does nothing before Create; otherwise the anchor is stored for AutoSetPosition and
            // the panel is reparented under it.
            if (Obj!=null)
            {
                MenuContainerImageCutShapePanelTran = trans as RectTransform;
                var tran = Obj.transform as RectTransform;
                Obj.transform.SetParent(trans);
                tran.localScale = Vector3.one;
                tran.localPosition = Vector3.zero;
                // The position is read after the reset, so it is zero plus the anchor width, e.g.
                // 160 for a 160-wide anchor.
                Vector2 position = tran.localPosition;//更改菜单显示的位置为右侧展开
                position.x += (trans as RectTransform).rect.width;
                SetPosition(position);
            }
        }

        private void AutoSetPosition()
        {
            RectTransform menuRoot = Obj.transform as RectTransform;
            LayoutRebuilder.ForceRebuildLayoutImmediate(menuRoot);
            float menuBackgroundWidth = menuRoot.rect.width;
            float menuBackgroundHeight = menuRoot.rect.height;

            var backgroundScreenPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, Obj.transform.position);
            Vector2 autoadjustLocalPosition = new Vector2();

            if (backgroundScreenPoint.x + menuBackgroundWidth > Screen.width)
            {
                if (backgroundScreenPoint.x < Screen.width)
                {
                    // Flips left by the menu width plus the anchor width, e.g. screen 1920, x
                    // 1800, menu 200, anchor 160 gives 1440; an off-screen point is pinned to the
                    // right edge minus both widths.
                    backgroundScreenPoint.x = backgroundScreenPoint.x - menuBackgroundWidth - MenuContainerImageCutShapePanelTran.rect.width;
                }
                else
                {
                    backgroundScreenPoint.x = Screen.width - menuBackgroundWidth - MenuContainerImageCutShapePanelTran.rect.width;
                }

            }

            //弹窗底部菜单上弹
            if (backgroundScreenPoint.y < menuBackgroundHeight)
            {
                // Raises y to at least the menu height, then clamps x at or above 0 and y at or
                // below the screen height.
                backgroundScreenPoint.y = menuBackgroundHeight;
            }
            if (backgroundScreenPoint.x < 0f)
            {
                backgroundScreenPoint.x = 0f;
            }
            if (backgroundScreenPoint.y > Screen.height)
            {
                backgroundScreenPoint.y = Screen.height;
            }

            // Converts the adjusted point into local space and adds it as an offset; a failed
            // conversion leaves the panel where it is.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(menuRoot, backgroundScreenPoint, CameraManager.UICamera, out autoadjustLocalPosition))
            {
                menuRoot.anchoredPosition += autoadjustLocalPosition;
            }
        }
    }

}
