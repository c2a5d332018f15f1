/*
 * Lays out tick marks made from a prefab around a UI anchor: a vertical or horizontal ruler for
 * move and X or Y rotate gizmos, or a ring for Z rotation. ShowDegree stores the anchor, length,
 * prefab and press mouse position and draws the first layout; UpdateByMouse then scrolls the ruler
 * by whole tick steps as the mouse moves and fades ticks by their distance from the cursor's
 * travel. Ticks move between a shown list and an inactive pool so instances are reused, and
 * ShowDegree returns all shown ticks to the pool first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace BasicOperation
{
    public class DrawDegree : MonoBehaviour
    {
        /// <summary>
        /// Ticks across one length, giving 12 gaps.
        /// </summary>
        private const int LINE_DEGREE_COUNT = 13;
        /// <summary>
        /// Target arc spacing between ring ticks in anchored-position units.
        /// </summary>
        private const float CIRCLE_DEGREE_PADDING = 25f;
        private List<RectTransform> _degreeShowList = new List<RectTransform>();
        /// <summary>
        /// Inactive ticks waiting for reuse; GetDegree takes from here before instantiating.
        /// </summary>
        private List<RectTransform> _degreePoolList = new List<RectTransform>();
        private float _length = 0f;
        private GameObject _degreePrefab = null;
        private Vector2 _anchorPosition = Vector3.zero;
        private GizmoKind _gizmoKind = GizmoKind.None;
        private Vector2 _mousePosition = Vector3.zero;
        private Vector2 _mouseOffsetAnchor = Vector3.zero;

        public void ShowDegree(Vector2 anchorPosition, float length, GameObject degreePrefab, GizmoKind gizmoKind)
        {
            AddToUnusePool(_degreeShowList);

            _length = length;
            _degreePrefab = degreePrefab;
            _anchorPosition = anchorPosition;
            _gizmoKind = gizmoKind;
            _mousePosition = Input.mousePosition;
            // Press offset from the anchor; subtracting it later turns the fade centre into the
            // mouse travel since the press.
            _mouseOffsetAnchor = _mousePosition - _anchorPosition;

            switch (_gizmoKind)
            {
                case GizmoKind.MoveStep:
                case GizmoKind.RotateByXAxis:
                    UpdateVerticalDegree();
                    break;
                case GizmoKind.RotateByYAxis:
                    UpdateHorizontalDegree();
                    break;
                case GizmoKind.RotateByZAxis:
                    UpdateCircleDegree();
                    break;
                default:
                    break;
            }
        }

        public void UpdateByMouse()
        {
            switch (_gizmoKind)
            {
                case GizmoKind.MoveStep:
                case GizmoKind.RotateByXAxis:
                    UpdateVerticalDegree();
                    break;
                case GizmoKind.RotateByYAxis:
                    UpdateHorizontalDegree();
                    break;
                case GizmoKind.RotateByZAxis:
                    // The ring does not depend on the mouse, so mouse moves do not redraw it.
                    break;
                default:
                    break;
            }
        }

        private void UpdateVerticalDegree()
        {
            float halfLength = _length * 0.5f;
            float startY = -halfLength;
            // Spacing between ticks: a length of 240 gives 240 / 12 = 20.
            float padding = _length / (LINE_DEGREE_COUNT - 1);
            int showCount = LINE_DEGREE_COUNT;

            float vDelta = Input.mousePosition.y - _mousePosition.y;
            float absDelta = Mathf.Abs(vDelta);
            float vFloat = absDelta / padding;
            int vInt = Mathf.FloorToInt(vFloat);
            // A partial step adds one more tick so the scrolled ruler has no gap at its end.
            if (vFloat > vInt)
            {
                showCount++;
            }

            // Example: length 240 and mouse up 45 give vFloat 2.25, vInt 2, 14 ticks and startY =
            // -120 + 40 = -80, so ticks run from -80 to 180.
            if (vDelta < 0)
            {
                startY -= vInt * padding;
            }
            else
            {
                startY += vInt * padding;
            }

            // Works out to the mouse y travel since the press, so full alpha sits on the tick
            // level with that travel and fades to zero halfLength away.
            float percentFactor = Input.mousePosition.y - _mouseOffsetAnchor.y - _anchorPosition.y;
            for (int i = 0; i < showCount; i++)
            {
                RectTransform tran;
                // Reuses shown ticks by index and takes more from GetDegree only when the list is
                // short.
                if (_degreeShowList.Count > i)
                {
                    tran = _degreeShowList[i];
                }
                else
                {
                    tran = GetDegree();
                }

                float y = startY + i * padding;
                tran.anchoredPosition = new Vector2(0f, y) + _anchorPosition;
                SetAlpha(1f - Mathf.Abs(y - percentFactor) / halfLength, tran);
            }
        }

        /// <summary>
        /// Same as UpdateVerticalDegree along x, driven by horizontal mouse travel.
        /// </summary>
        private void UpdateHorizontalDegree()
        {
            float halfLength = _length * 0.5f;
            float startX = -halfLength;
            float padding = _length / (LINE_DEGREE_COUNT - 1);
            int showCount = LINE_DEGREE_COUNT;

            float vDelta = Input.mousePosition.x - _mousePosition.x;
            float absDelta = Mathf.Abs(vDelta);
            float vFloat = absDelta / padding;
            int vInt = Mathf.FloorToInt(vFloat);
            if (vFloat > vInt)
            {
                showCount++;
            }

            if (vDelta < 0)
            {
                startX -= vInt * padding;
            }
            else
            {
                startX += vInt * padding;
            }

            float percentFactor = Input.mousePosition.x - _mouseOffsetAnchor.x - _anchorPosition.x;
            for (int i = 0; i < showCount; i++)
            {
                RectTransform tran;
                if (_degreeShowList.Count > i)
                {
                    tran = _degreeShowList[i];
                }
                else
                {
                    tran = GetDegree();
                }

                float x = startX + i * padding;
                tran.anchoredPosition = new Vector2(x, 0) + _anchorPosition;
                SetAlpha(1f - Mathf.Abs(x - percentFactor) / halfLength, tran);
            }
        }

        private void UpdateCircleDegree()
        {
            float length = 2 * Mathf.PI * _length;
            // Tick count is circumference over spacing, rounded to a multiple of four (remainder 3
            // rounds up, 1 or 2 down) and at least 4: radius 100 gives 628.3 / 25, about 25,
            // remainder 1, so 24 ticks 15 degrees apart.
            int count = Mathf.RoundToInt(length / CIRCLE_DEGREE_PADDING);
            int rem = count % 4;
            if (rem > 2)
            {
                count += 4 - rem;
            }
            else
            {
                count -= rem;
            }
            if (count < 4)
            {
                count = 4;
            }
            float angle = 360f / count;
            float angleFilter = angle * Mathf.Deg2Rad;
            for (int i = 0; i < count; i++)
            {
                // Sine for x and cosine for y put tick 0 straight above the anchor and step
                // clockwise.
                float x = _length * Mathf.Sin(i * angleFilter);
                float y = _length * Mathf.Cos(i * angleFilter);
                // Always takes fresh ticks, relying on ShowDegree having pooled the old ones
                // first.
                RectTransform tran = GetDegree();
                tran.anchoredPosition = new Vector2(x, y) + _anchorPosition;
            }
        }

        private RectTransform GetDegree()
        {
            RectTransform tran = null;
            if (_degreePoolList.Count > 0)
            {
                tran = _degreePoolList[0];
                _degreePoolList.RemoveAt(0);
            }
            else
            {
                // New instances are parented with worldPositionStays false so they lay out locally
                // under this object.
                tran = Instantiate(_degreePrefab).transform as RectTransform;
                tran.transform.SetParent(this.transform, false);
            }
            // Every returned tick is in the shown list, active and fully opaque.
            _degreeShowList.Add(tran);
            tran.gameObject.SetActive(true);
            SetAlpha(1, tran);
            return tran;
        }

        private void AddToUnusePool(List<RectTransform> trans)
        {
            for (int i = 0; i < trans.Count; i++)
            {
                AddToUnusePool(trans[i]);
            }
            // Cleared after the loop; the loop itself never changes the list.
            trans.Clear();
        }

        private void AddToUnusePool(RectTransform tran)
        {
            tran.gameObject.SetActive(false);
            _degreePoolList.Add(tran);
        }

        private void SetAlpha(float alpha, RectTransform tran)
        {
            // Adds a CanvasGroup on first use so alpha applies to the whole tick.
            CanvasGroup group = tran.GetComponent<CanvasGroup>();
            if (group == null)
            {
                group = tran.gameObject.AddComponent<CanvasGroup>();
            }
            group.alpha = alpha;
        }
    }
}
