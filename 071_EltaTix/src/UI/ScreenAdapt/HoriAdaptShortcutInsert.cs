/*
 * Adapts a grid of shortcut items by hiding trailing items as space shrinks and showing them again
 * as it grows, adding a more object to the row once something is hidden. Width is counted in grid
 * cells: RealWidth is the size of the items in Show state plus one slot for the more object while
 * _isAdapt is set. DefaultWidth comes from that size at registration, not from the rect. While
 * enabled it answers each RequestHideItem bus event with an AnswerHideItem carrying objs.
 */
using System.Collections.Generic;
using ND3DPPTEventBus;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix.UI.ScreenAdapt
{
    /// <summary>
    /// 横向组件自适应——快捷插入
    /// </summary>
    [RequireComponent(typeof(GridLayoutGroup))]
    public class HoriAdaptShortcutInsert : HoriAdapt
    {
        /// <summary>
        /// Pairs an item with its state; the state, not activeSelf, is what counts toward
        /// RealWidth.
        /// </summary>
        public class GameObjectContainer
        {
            public enum ObjState
            {
                Hide,
                Show,
            }

            public GameObject gameObject;
            public ObjState state;

            public GameObjectContainer(GameObject obj, ObjState objState)
            {
                gameObject = obj;
                state = objState;
            }
        }

        public List<GameObjectContainer> objs = new List<GameObjectContainer>();
        public GameObject moreObj = null;

        private GridLayoutGroup _gridLayoutGroup;
        /// <summary>
        /// True while the more object is shown and counted as one slot.
        /// </summary>
        private bool _isAdapt = false;

        public override float RealWidth
        {
            get
            {
                return GetSizeByItemCount(GetShowingObjCount());
            }
        }

        private GridLayoutGroup GetGridLayoutGroup
        {
            get
            {
                return _gridLayoutGroup ?? (_gridLayoutGroup = GetComponent<GridLayoutGroup>());
            }
        }

        protected override void Awake()
        {
            // Replaces the base Awake: only registration runs, and the overridden Register sets
            // DefaultWidth from the item count.
            Register();
        }

        private void OnEnable()
        {
            EventBus.Instance.AddListener<GetAdaptItemEvent>(GetAdaptItemEvent.RequestHideItem, OnGetAdaptItem);
        }

        private void OnDisable()
        {
            EventBus.Instance.RemoveListener<GetAdaptItemEvent>(GetAdaptItemEvent.RequestHideItem, OnGetAdaptItem);
        }

        private void OnGetAdaptItem(GetAdaptItemEvent e)
        {
            // Answers with objs itself, so receivers see the containers' current states.
            EventBus.Instance.DispatchEvent(new GetAdaptItemEvent(GetAdaptItemEvent.AnswerHideItem, objs));
        }

        public override void Register()
        {
            DefaultWidth = RealWidth;
            base.Register();
        }

        public void RefreshDefaultWidth()
        {
            // Resets DefaultWidth to the size of the items shown right now.
            DefaultWidth = RealWidth;
        }

        public override bool ExpandAdapt(float expandWidth, out float usedWidth)
        {
            float newWidth = RealWidth + expandWidth;
            if (newWidth > DefaultWidth)
            {
                // While the more object is active, a target wider than all item cells (spacing
                // ignored) becomes one cell more than the item count, a value the check after
                // ShowObj uses to show everything and remove the more object. Example: cell 40 and
                // 6 items give 240, so a target of 260 becomes 280.
                if (moreObj.gameObject.activeInHierarchy)
                {
                    int allWidth = Mathf.FloorToInt(GetGridLayoutGroup.cellSize.x) * objs.Count;
                    if (newWidth > allWidth)
                    {
                        newWidth = Mathf.FloorToInt(GetGridLayoutGroup.cellSize.x) * (objs.Count + 1);
                    }
                    else
                    {
                        newWidth = DefaultWidth;
                    }
                }
                else
                {
                    newWidth = DefaultWidth;
                }
            }
            usedWidth = newWidth - RealWidth;
            if (usedWidth > 0)
            {
                // Items return in whole cell-plus-spacing steps: cell 40 and spacing 5 with 50 to
                // use show 1 item; under 45 nothing fits, so it returns false with 0 used.
                int showCount = Mathf.FloorToInt(usedWidth / (GetGridLayoutGroup.cellSize.x + GetGridLayoutGroup.spacing.x));
                if (showCount > 0)
                {
                    usedWidth = GetSizeByItemCount(showCount);
                    ShowObj(showCount);
                    if (newWidth == Mathf.FloorToInt(GetGridLayoutGroup.cellSize.x) * (objs.Count + 1))
                    {
                        // With the "more" button gone, every item still hidden is shown.
                        ShowObj(objs.Count);
                        _isAdapt = false;
                        moreObj?.gameObject.SetActive(false);
                    }
                }
                else
                {
                    usedWidth = 0;
                    return false;
                }
            }
            return true;
        }

        public override bool ShrinkAdapt(float shrinkWidth, out float usedWidth)
        {
            float newWidth = RealWidth - shrinkWidth;
            // At least one cell's width remains.
            if (newWidth < GetGridLayoutGroup.cellSize.x)
            {
                newWidth = GetGridLayoutGroup.cellSize.x;
            }
            usedWidth = RealWidth - newWidth;
            if (usedWidth > 0)
            {
                // Rounds up so enough width is freed: cell 40, spacing 5, five slots shown (220)
                // and 50 to release hide 2 items. On the first shrink one more item is hidden,
                // since the more object takes its slot.
                int hideCount = Mathf.CeilToInt(usedWidth / (GetGridLayoutGroup.cellSize.x + GetGridLayoutGroup.spacing.x));
                usedWidth = GetSizeByItemCount(hideCount);
                if (!_isAdapt)
                {
                    hideCount++;
                    _isAdapt = true;
                    moreObj?.gameObject.SetActive(true);
                }
                HideObj(hideCount);
            }
            return true;
        }

        private int GetShowingObjCount()
        {
            int count = 0;
            for (int i = 0; i < objs.Count; i++)
            {
                if (objs[i] != null && objs[i].state == GameObjectContainer.ObjState.Show)
                {
                    count++;
                }
            }
            if (_isAdapt)
            {
                count++;
            }
            return count;
        }

        private void HideObj(int hideCount)
        {
            if (hideCount > 0)
            {
                // Hides from the end of the list, while ShowObj restores from the start, so the
                // item hidden last is shown first.
                for (int i = objs.Count - 1; i >= 0; i--)
                {
                    if (objs[i] != null && objs[i].state == GameObjectContainer.ObjState.Show)
                    {
                        objs[i].state = GameObjectContainer.ObjState.Hide;
                        objs[i].gameObject.SetActive(false);
                        if (--hideCount <= 0)
                        {
                            break;
                        }
                    }
                }
            }
        }

        private void ShowObj(int ShowCount)
        {
            if (ShowCount > 0)
            {
                for (int i = 0; i < objs.Count; i++)
                {
                    if (objs[i] != null && objs[i].state == GameObjectContainer.ObjState.Hide)
                    {
                        objs[i].state = GameObjectContainer.ObjState.Show;
                        objs[i].gameObject.SetActive(true);
                        if (--ShowCount <= 0)
                        {
                            break;
                        }
                    }
                }
            }
        }

        private float GetSizeByItemCount(int count)
        {
            // n cells plus n - 1 gaps: cell 40 and spacing 5 give 130 for 3 items; 0 gives 0 and 1
            // gives one cell.
            if (count <= 1)
            {
                return count * GetGridLayoutGroup.cellSize.x;
            }
            return count * GetGridLayoutGroup.cellSize.x + (count - 1) * GetGridLayoutGroup.spacing.x;
        }
    }
}
