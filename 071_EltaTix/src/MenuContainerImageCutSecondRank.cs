/*
 * Builds a vertical second-level image-cut menu panel. Create makes the root object with a
 * background Image and a content fitter that sizes it to its children. CreateMenu then creates
 * each MenuItem under that root, can widen every item to the widest preferred width, and finally
 * calls AutoSetPosition to keep the panel on screen. Create must run first, since CreateMenu,
 * SetPosition and AutoSetPosition all use Obj.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EltaTix;
using SylaTec;

namespace EltaTix
{
    class MenuContainerImageCutSecondRank : MenuVerticalContainer
    {
        private GameObject Obj;
        private List<MenuItem> elementList = new List<MenuItem>();
        /// <summary>
        /// AutoSetPosition reads this as the parent width for the left flip; while it is null that
        /// width counts as 0.
        /// </summary>
        private RectTransform MenuContainerImageCutSecondRankTran = null;

        public override GameObject Create()
        {
            Obj = base.Create();

            SetParameter(Obj, "ImageCutSecondRank");
            
            Obj.AddComponent<Image>();

            // The fitter is expected on the object base.Create returns; preferred size on both
            // axes makes the panel grow to fit its items.
            ContentSizeFitter contentSize = Obj.GetComponent<ContentSizeFitter>();
            contentSize.verticalFit = ContentSizeFitter.FitMode.PreferredSize;//PreferredSize设置控制从容器内部撑开自己
            contentSize.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;//PreferredSize设置控制从容器内部撑开自己

            return Obj;
        }

        /// <summary>
        /// With isAutoAdapter, e.g. preferred widths 80, 120 and 95, all three rects become 120
        /// wide with their own heights kept. Items whose Create returns null are logged and
        /// skipped.
        /// </summary>
        public void CreateMenu(List<MenuItem> list, bool isAutoAdapter = false)
        {
            List<RectTransform> rectList = null;
            float maxWidht = 0;

            if (isAutoAdapter)
            {
                rectList = new List<RectTransform>();
            }

            if (list!=null && list.Count>0)
            {
                // Keeps the caller's list itself, not a copy.
                elementList = list;

                for (int i = 0; i < list.Count; i++)
                {
                    MenuElement menuElement =list[i];

                    GameObject gm = list[i].Create();
                    if(gm!=null)
                    {
                        gm.transform.SetParent(Obj.transform);

                        // SetParent keeps world position by default, so local position and scale
                        // are reset to sit cleanly in the layout.
                        gm.transform.localPosition = Vector3.zero;
                        gm.transform.localScale = Vector3.one;

                        if (isAutoAdapter)
                        {
                            if (maxWidht< menuElement.PreferredWidht)
                            {
                                maxWidht = menuElement.PreferredWidht;
                            }


                            if (rectList!=null)
                            {
                                rectList.Add(gm.transform as RectTransform);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("##  Cs: "+ GetType().Name + " ,func: " + "CreateMenu" + " ,Error: gameobject is null  ##");
                    }
                }

                if (isAutoAdapter)
                {
                    if (rectList!=null && rectList.Count>0)
                    {
                        for (int i = 0; i < rectList.Count; i++)
                        {
                            rectList[i].sizeDelta =new Vector2( maxWidht, rectList[i].rect.height);
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("##  Cs: " + GetType().Name + " ,func: " + "CreateMenu" + " ,Error: list is null  ##");
            }

            // Runs even when the list was null or empty, repositioning the bare panel.
            AutoSetPosition();
        }

        public void SetPosition(Vector3 position)
        {
            (Obj.transform as RectTransform).anchoredPosition3D = position;
        }

        //自动调整菜单的位置
        private void AutoSetPosition()
        {
            RectTransform menuRoot = Obj.transform as RectTransform;
            // Forces the layout now so the rect reports its fitted size before it is measured.
            LayoutRebuilder.ForceRebuildLayoutImmediate(menuRoot);
            float menuBackgroundWidth = menuRoot.rect.width;
            float menuBackgroundHeight = menuRoot.rect.height;

            var backgroundScreenPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, Obj.transform.position);
            Vector2 autoadjustLocalPosition = new Vector2();
            float parentWidth = MenuContainerImageCutSecondRankTran != null ? MenuContainerImageCutSecondRankTran.rect.width : 0f;

            // On right overflow, a visible left edge flips the menu left by its width plus the
            // parent width, e.g. screen 1920, x 1800, menu 200, parent 150 gives 1450; an
            // off-screen point is pinned to the right edge minus those widths.
            if (backgroundScreenPoint.x + menuBackgroundWidth > Screen.width)
            {
                if (backgroundScreenPoint.x < Screen.width)
                {
                    backgroundScreenPoint.x = backgroundScreenPoint.x - menuBackgroundWidth - parentWidth;
                }
                else
                {
                    backgroundScreenPoint.x = Screen.width - menuBackgroundWidth - parentWidth;
                }

            }

            //弹窗底部菜单上弹
            if (backgroundScreenPoint.y < menuBackgroundHeight)
            {
                // Raises y to at least the menu height, e.g. 50 with a 300-high menu becomes 300.
                backgroundScreenPoint.y = menuBackgroundHeight;
            }
            // The final clamps keep x at or above 0 and y at or below the screen height.
            if (backgroundScreenPoint.x < 0f)
            {
                backgroundScreenPoint.x = 0f;
            }
            if (backgroundScreenPoint.y > Screen.height)
            {
                backgroundScreenPoint.y = Screen.height;
            }

            // The adjusted screen point is turned into menuRoot's local space and added as an
            // offset; if the conversion fails the position is left unchanged.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(menuRoot, backgroundScreenPoint, CameraManager.UICamera, out autoadjustLocalPosition))
            {
                menuRoot.anchoredPosition += autoadjustLocalPosition;
            }
        }

        public void Destory()
        {
            if(Obj != null)
            {
                // Unity destroys the object at the end of the frame, not at once.
                GameObject.Destroy(Obj);
            }
          
        }
    }
}
