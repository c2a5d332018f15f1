/*
 * Gives each page a grid of insertion positions for 3D items. Every page has its own ItemPositions
 * counter, and each call returns the next slot and advances the counter. Slot size comes from 60%
 * of the screen width split into six columns, measured once when a page's counter is created.
 * IsInView shows a toast when a world point falls outside the main camera's viewport or behind it.
 */
using System.Collections.Generic;
using PriviZo.PPTPage;
using UnityEngine;
using Autofac;
using SylaTec;

namespace EltaTix
{
    [Register(Singleton = true)]
    public class ItemPositionManager
    {
        private Dictionary<PageInstance, ItemPositions> _itemPositions = new Dictionary<PageInstance, ItemPositions>();

        /// <summary>
        /// The first call for a page creates its counter. Slots are never freed, so the index keeps
        /// growing for the life of this object.
        /// </summary>
        public Vector3 AddThreeDItemPosition(PageInstance page)
        {
            if (!_itemPositions.ContainsKey(page))
            {
                _itemPositions.Add(page, new ItemPositions());
            }

            var itemPos = _itemPositions[page].AddItem();
            return itemPos;
        }

        /// <summary>
        /// Only warns; the position is not changed.
        /// </summary>
        public void IsInView(Vector3 worldPos)
        {
            Transform cam = CameraManager.MainCamera.transform;
            Vector3 point = CameraManager.MainCamera.WorldToViewportPoint(worldPos);
            if (point.z < 0 || point.x < 0 || point.x > 1 || point.y < 0 || point.y > 1)
            {
                DlgToast.ShowToast("当前元素已离开摄像头最佳可视区域插入元素，请注意调整");
            }
        }
    }

    class ItemPositions
    {
        private Vector3 _startPos;
        private int _boxSize;
        private int _itemCount;
        const int _horizontalItemCount = 6;
        const int _rowCount = 3;

        const float maxScreenRatio = 0.6f;

        public ItemPositions()
        {
            CalcWidth();
        }

        void CalcWidth()
        {
            var width = Screen.width * maxScreenRatio;
            // The cast applies before the division. For example, a 1920-wide screen gives 1152, a
            // box size of 192 and a start x of 96.
            _boxSize = (int)width / _horizontalItemCount;
            _startPos = new Vector3(_boxSize / 2, 0, 0);
        }

        /// <summary>
        /// Six columns fill a row, three rows (y indexes 0, 1, -1) fill a depth layer, and each
        /// layer steps back one box in z. Columns 3..5 map to -3..-1, so the columns run from -3 to
        /// 2 around the start. For example, index 20 with box size 192 gives xindex 3, yindex 0,
        /// zindex 2, depth 1, which is the position (480, 0, -192).
        /// </summary>
        public Vector3 GetPosition(int index)
        {

            int xindex = index / (_horizontalItemCount);
            int yindex = xindex % _rowCount;
            if (yindex == 2)
            {
                yindex = -1;
            }
            int zindex = index % (_horizontalItemCount);
            if (zindex > 2)
            {
                zindex -= 6;
            }
            int depthscale = xindex / _rowCount;
            Vector3 pos = new Vector3(_startPos.x + zindex * _boxSize, _startPos.y + yindex * _boxSize, _startPos.z - depthscale * _boxSize);
            return pos;
        }

        public Vector3 AddItem()
        {
            var pos = GetPosition(_itemCount);
            _itemCount++;
            return pos;
        }
    }
}
