/*
 * Builds a vertical pop-up menu container whose size follows its items, attaches it to a parent
 * transform, and moves it so it stays on screen. Create must run first because every other method
 * works on the object it makes. SetPosition(Transform) parents the container and records that
 * parent. CreateMenu then builds each item under the container at a width chosen by the current
 * language. It ends with AutoSetPosition, which measures the laid-out container and shifts it back
 * inside the screen. The parent recorded by SetPosition(Transform) is what AutoSetPosition uses to
 * step the menu to the left.
 */
using SylaTec;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class MenuInsertFormCellContainercs : MenuVerticalContainer
    {
        private GameObject Obj;

        private List<MenuItem> elementList = new List<MenuItem>();
        /// <summary>
        /// Set only by SetPosition(Transform); AutoSetPosition reads its width when the menu
        /// overflows the right screen edge, so SetPosition(Transform) has to run before CreateMenu
        /// for that case.
        /// </summary>
        private RectTransform DlgContextMenuTran = null;

        public override GameObject Create()
        {
            Obj = base.Create();
            SetParameter(Obj, "InsertFormCell");
            Obj.AddComponent<Image>();
            // Preferred size on both axes makes the container shrink or grow to wrap its items,
            // which is the size AutoSetPosition later measures.
            ContentSizeFitter csf = Obj.GetComponent<ContentSizeFitter>();
            csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            csf.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            return Obj;
        }

        public override void CreateMenu(List<MenuItem> list)
        {
            // On a null or empty list an error is logged and elementList keeps its previous value,
            // yet AutoSetPosition below still runs.
            if (list != null && list.Count > 0)
            {
                elementList = list;
                for (int i = 0; i < list.Count; i++)
                {
                    GameObject go = list[i].Create();
                    if(go != null)
                    {
                        RectTransform trans = go.transform as RectTransform;
                        trans.SetParent(Obj.transform, false);
                        // Every item gets the same scaled width, e.g. en-US at a ScaleRatio of 1.5
                        // gives 160 * 1.5 = 240.
                        trans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, GetCurContainerWidthByLanguage() * ScreenResolutionHelper.ScaleRatio);
                    }
                    else
                    {
                        Debug.LogError("##  Cs: DlgContextMenu ,func: CreateMenu ,Error: gameobject is null  ##");
                    }
                }
            }
            else
            {
                Debug.LogError("##  Cs: DlgContextMenu ,func: CreateMenu ,Error: list is null  ##");
            }

            AutoSetPosition();
        }

        private float GetCurContainerWidthByLanguage()
        {
            // Any language not matched below keeps this 120 default.
            float curContainerWidth = 120f;
            string currentLanguage = MultiLanguageDef.CurrentLanguage;
            switch (currentLanguage)
            {
                case "zh-CN":
                    curContainerWidth = 120f;
                    break;
                case "zh-HK":
                    curContainerWidth = 120f;
                    break;
                case "en-US":
                    curContainerWidth = 160f;
                    break;
            }
            return curContainerWidth;
        }

        public void SetPosition(Vector2 position)
        {
            // Rounds to whole units, e.g. (100.6, 39.4) becomes (101, 39).
            position.x = Mathf.RoundToInt(position.x);
            position.y = Mathf.RoundToInt(position.y);
            (Obj.transform as RectTransform).anchoredPosition = position;
        }

        public override void SetPosition(Transform trans)
        {
            if (Obj != null)
            {
                DlgContextMenuTran = trans as RectTransform;
                Obj.transform.SetParent(trans, false);
                Vector2 position = Vector2.zero;
                // Places the container at half the parent's size, e.g. a 200 x 80 parent gives
                // (100, 40).
                position.x += (trans as RectTransform).rect.width / 2f;
                position.y += (trans as RectTransform).rect.height / 2f;
                SetPosition(position);
            }
        }

        private void AutoSetPosition()
        {
            RectTransform dlgrt = Obj.transform as RectTransform;          
            // Forces the layout now so the rect already includes the items just added in
            // CreateMenu.
            LayoutRebuilder.ForceRebuildLayoutImmediate(dlgrt);
            float width = dlgrt.rect.width;
            float height = dlgrt.rect.height;
            Vector3 dlgPosition = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, Obj.transform.position);
            Vector2 localPositon = new Vector2();
            // Example on a 1920-wide screen: x = 1800 and width 160 reach 1960, so the menu moves
            // to 1800 - 160 - 200 = 1440 with a 200-wide parent, flipping it to the parent's far
            // side.
            if (dlgPosition.x + width > Screen.width)
            {
                if (dlgPosition.x < Screen.width)
                {
                    dlgPosition.x = dlgPosition.x - width - DlgContextMenuTran.rect.width;
                }
                else
                {
                    dlgPosition.x = Screen.width - width - DlgContextMenuTran.rect.width;
                }
            }
            // Screen y grows upward, so keeping y at least the menu height stops its body from
            // dropping below the bottom edge.
            if (dlgPosition.y < height)
            {
                dlgPosition.y = height;
            }

            if (dlgPosition.x < 0)
            {
                dlgPosition.x = 0;
            }
            if (dlgPosition.y > Screen.height)
            {
                dlgPosition.y = Screen.height;
            }
            // The clamped screen point is turned into a local offset inside the container and
            // added to its current anchored position.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(dlgrt, dlgPosition, CameraManager.UICamera, out localPositon))
            {
                dlgrt.anchoredPosition += localPositon;
            }
        }

        public void Destory()
        {
            if (Obj != null)
            {
                GameObject.Destroy(Obj);
            }
        }
    }
}
