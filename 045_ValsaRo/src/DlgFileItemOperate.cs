/*
 * Builds a pop-up menu of action buttons for a file entry and places it beside the button that
 * opened it, with an invisible full-screen blocker behind it. Clicking outside the menu hits the
 * blocker and closes the menu. OnEnter hides the button template and creates the blocker beside
 * the dialog. OnEnable and OnDisable copy the dialog's visibility onto the blocker, and OnExit
 * destroys it. SetData has to run before SetPosition, because SetData computes the height that
 * SetPosition uses to choose between opening downward and upward. Every menu button, like the
 * blocker, closes the menu through RecentFileItemOperateMgr.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SylaTec;

namespace ValsaRo
{
    /// <summary>
    /// One menu entry: a label, a callback and an enabled flag. The flag defaults to true, so an
    /// entry only sets it to disable its button.
    /// </summary>
    class FileItemOperateData
    {
        public string btnText;
        public UnityEngine.Events.UnityAction clickAction;
        public bool interactable = true;
    }

    [UIResInfo(ResPath = "ThirdPlugins/3DPPTMobileEditor/dlgfileitemoperate.ab", Single = true)]
    class DlgFileItemOperate : DlgBase
    {
        /// <summary>
        /// Hidden template that new buttons are cloned from. Its LayoutElement minHeight also gives
        /// the row height for the menu height calculation.
        /// </summary>
        private Transform _btnPrefab;
        private GameObject _blocker;
        /// <summary>
        /// Buttons created so far. SetData reuses them across calls instead of cloning new ones
        /// each time.
        /// </summary>
        private List<Button> _btnList;
        /// <summary>
        /// Menu content height from the last SetData call. SetPosition compares it with the
        /// target's screen y.
        /// </summary>
        private float _height;

        protected override void OnEnter()
        {
            base.OnEnter();
            _btnPrefab = transform.Find("ItemBtnPrefab");
            // Hidden so the template itself never shows as a menu entry.
            _btnPrefab.gameObject.SetActive(false);
            _btnList = new List<Button>();
            SetBlocker();
        }

        protected override void OnExit()
        {
            base.OnExit();
            if (_blocker != null)Destroy(_blocker);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (_blocker != null)_blocker.gameObject.SetActive(true);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (_blocker != null)_blocker.gameObject.SetActive(false);
        }

        void SetBlocker()
        {
            _blocker = new GameObject("Blocker");
            _blocker.AddComponent<Image>();
            var btnBlocker = _blocker.AddComponent<Button>();
            // The colour is fully transparent, but the Image still receives raycasts, so a click
            // anywhere outside the menu triggers CloseSelf.
            btnBlocker.image.color = Color.clear;
            btnBlocker.onClick.AddListener(() =>
            {
                CloseSelf();
            });

            // Parented to the dialog's parent rather than the dialog, so the blocker can cover the
            // whole parent area while the menu stays small.
            _blocker.transform.SetParent(transform.parent);

            var blockerRT = _blocker.transform as RectTransform;
            // Zero offsets with anchors from 0 to 1 stretch the blocker over its entire parent.
            blockerRT.anchorMin = Vector2.zero;
            blockerRT.anchorMax = Vector2.one;
            blockerRT.offsetMin = Vector3.zero;
            blockerRT.offsetMax = Vector3.zero;
            blockerRT.localPosition = new Vector3(blockerRT.localPosition.x, blockerRT.localPosition.y, 0);
            blockerRT.rotation = Quaternion.identity;
            blockerRT.localScale = Vector3.one;

            // Taking the dialog's sibling index pushes the dialog one place later. The blocker
            // therefore draws just beneath the menu and above everything before it.
            _blocker.transform.SetSiblingIndex(transform.GetSiblingIndex());
        }

        public void SetData(List<FileItemOperateData> list)
        {
            // Hides pooled buttons beyond the new count. For example, with 4 pooled buttons and 2
            // entries, indices 2 and 3 are hidden.
            for (int i = list.Count; i < _btnList.Count; i++)
            {
                Button btn = _btnList[i];
                btn.gameObject.SetActive(false);
            }

            for (int i = 0; i < list.Count; i++)
            {
                Button btn;
                if (i < _btnList.Count)
                {
                    btn = _btnList[i];
                    // A reused button keeps the listeners from its previous use, so they are
                    // cleared before new ones are added.
                    btn.onClick.RemoveAllListeners();
                }
                else
                {
                    btn = AddChild();
                    _btnList.Add(btn);
                }
                // Combining delegates runs the entry's action first and then closes the menu. A
                // null clickAction leaves only CloseSelf.
                UnityEngine.Events.UnityAction action = null;
                action += list[i].clickAction;
                action += CloseSelf;
                btn.onClick.AddListener(action);
                btn.interactable = list[i].interactable;
                Text txt = btn.transform.Find("Text").GetComponent<Text>();
                txt.text = list[i].btnText;
                btn.gameObject.SetActive(true);
            }

            var layoutGroup = GetComponent<VerticalLayoutGroup>();
            // Example: a row minHeight of 80 with 3 entries and padding of 10 at top and bottom
            // gives 80*3+10+10 = 260.
            _height = _btnPrefab.GetComponent<LayoutElement>().minHeight * list.Count + layoutGroup.padding.top + layoutGroup.padding.bottom;
        }

        Button AddChild()
        {
            var child = _btnPrefab.InstantiateSelf();
            return child.GetComponent<Button>();
        }

        private void CloseSelf()
        {
            RecentFileItemOperateMgr.Instance.Close();
        }

        public void SetPosition(RectTransform targetTransform)
        {
            // Reference point on the target, requested at normalized (1,0).
            var screenPos = targetTransform.GetScreenPosByPivot(new Vector2(1, 0), CameraManager.UICamera);
            // 如果目标按钮下方有足够的空间，则显示在按钮下方
            if (screenPos.y - _height > 0)
            {
                // Enough room: pivot (1,1) hangs the menu down from the point. For example, y=400
                // with height 260 leaves 140 > 0.
                SetPosition(new Vector2(1, 1), screenPos);
            }
            else
            {
                // Not enough room: the point moves up by the target's height, and pivot (1,0)
                // makes the menu grow upward from there.
                screenPos = screenPos + new Vector3(0, targetTransform.rect.height, 0);
                SetPosition(new Vector2(1, 0), screenPos);
            }
        }

        void SetPosition(Vector2 pivot, Vector3 screenPos)
        {
            var rt = transform as RectTransform;
            // The pivot is set before the position, so the chosen corner is the one that lands on
            // the converted world point.
            rt.pivot = pivot;
            rt.position = CameraManager.UICamera.ScreenToWorldPoint(screenPos);
        }

    }
}
