/*
 * Places newly inserted models on a page in left-to-right rows and keeps, for each page, an X
 * cursor, Y and Z offsets, and the deepest back face reached in the current row. Each placed model
 * moves the X cursor past its scaled width. When the next centre would pass the right boundary, a
 * new row starts at the left edge, set back to the deepest Z of the row just finished. After
 * placing a model, an alert appears if its world position falls outside the main camera's
 * viewport. One lazily created instance holds all of this state, and its constructor prepares
 * offsets for the current page.
 */
using PriviZo.DataProvider.BaseData;
using PriviZo.Model;
using PriviZo.PPTPage;
using System.Collections.Generic;
using GalroRo;
using SylaTec;
using UnityEngine;

namespace EltaTix
{
    public class ItemInitialPlaceManager
    {

        /// <summary>
        /// Created on the first read of Instance, which runs the constructor and needs a current
        /// file and page to exist at that moment.
        /// </summary>
        private static ItemInitialPlaceManager _instance;
        public static ItemInitialPlaceManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ItemInitialPlaceManager();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Half-extents of the placement area: rows start at x = -480, y = -272, z = 0, and wrap
        /// once a centre passes x = 480, which gives a usable width of 960.
        /// </summary>
        const float boundaryX = 480;
        const float boundaryY = 272;
        const float boundaryZ = 0;

        int count;
        bool isCountSet;
        bool isAlert;

        /// <summary>
        /// Keyed by page, so each page keeps its own cursor; all four dictionaries get their
        /// entries together in ResetOffset.
        /// </summary>
        Dictionary<PageInstance, float> offsetXDic = new Dictionary<PageInstance, float>();
        Dictionary<PageInstance, float> offsetYDic = new Dictionary<PageInstance, float>();
        Dictionary<PageInstance, float> offsetZDic = new Dictionary<PageInstance, float>();

        /// <summary>
        /// Smallest z, meaning the farthest back face, of the models placed in the current row; it
        /// becomes the Z offset of the next row.
        /// </summary>
        Dictionary<PageInstance, float> deepestZDic = new Dictionary<PageInstance, float>();

        Camera mainCamera;

        public ItemInitialPlaceManager()
        {
            mainCamera = CameraManager.MainCamera;

            PageInstance page = FileManager.Instance.CurrentFile.CurrentPage;
            ResetOffset(page);

            ModelEventManager.Instance.OnModelEventImport += Instance_OnModelEventImport;
        }

        ~ItemInitialPlaceManager()
        {
            ModelEventManager.Instance.OnModelEventImport -= Instance_OnModelEventImport;
        }

        /// <summary>
        /// Creates the offsets the first time a page is used. Items without a root are left
        /// untouched and get no viewport check.
        /// </summary>
        public void SetModelPositoin(BaseInstance instance, PageInstance page)
        {
            if (!offsetXDic.ContainsKey(page))
            {
                ResetOffset(page);
            }
            if (instance.Root != null)
            {
                instance.Root.transform.localPosition = ModelPosition(instance, page);
                OutofBoundary(instance);
            }
        }

        public Vector3 ModelPosition(BaseInstance instance, PageInstance page)
        {
            // Without a BoxCollider the current local position is returned and no offset moves.
            var model = instance.Root;
            var collider = model.GetComponent<BoxCollider>();
            if (collider != null)
            {
                // Centre is the cursor plus half the scaled width. For example, cursor -480 with
                // collider width 100 at scale 1 gives x = -430, and the cursor then moves to -380.
                // Z first subtracts the full scaled depth to find the back face.
                float x = offsetXDic[page] + collider.size.x * model.transform.localScale.x * 0.5f;
                float y = offsetYDic[page] + collider.size.y * model.transform.localScale.y * 0.5f;
                float z = offsetZDic[page] - collider.size.z * model.transform.localScale.z;

                // A model wider than the full 960 width keeps its position; a new row could never
                // hold it, and wrapping would recurse without end.
                if (collider.size.x * model.transform.localScale.x > 960)
                {
                    return instance.Root.transform.localPosition;
                }
                else if (OutofBoundary(x))
                {
                    // Wrap: X and Y go back to the corner, Z is set to the finished row's deepest
                    // back face, the record is cleared, and the model is placed again. Because its
                    // width is at most 960, the new centre is at most 0, so the retry cannot wrap
                    // again.
                    ResetOffset(page);
                    UpdateOffset(page, 2, deepestZDic[page]);
                    deepestZDic[page] = 0;
                    return ModelPosition(instance, page);
                }
                else
                {
                    UpdateOffset(page, 0, x + collider.size.x * model.transform.localScale.x * 0.5f);
                    // Records the back face if it lies further back than any earlier one in this
                    // row, then moves z forward by half the depth. The centre ends half a depth
                    // behind the current Z offset.
                    deepestZDic[page] = (deepestZDic[page] < z ? deepestZDic[page] : z);
                    z += collider.size.z * model.transform.localScale.z * 0.5f;
                    return new Vector3(x, y, z);
                }
            }
            return instance.Root.transform.localPosition;
        }

        /// <summary>
        /// A new page gets zero entries in all four dictionaries. For a known page only X, Y and Z
        /// go back to the boundary corner; the deepest-Z record is left for the caller to clear.
        /// </summary>
        void ResetOffset(PageInstance page)
        {
            if (!offsetXDic.ContainsKey(page))
            {
                offsetXDic.Add(page, 0);
                offsetYDic.Add(page, 0);
                offsetZDic.Add(page, 0);
                deepestZDic.Add(page, 0);
            }
            offsetXDic[page] = -boundaryX;
            offsetYDic[page] = -boundaryY;
            offsetZDic[page] = -boundaryZ;
        }

        /// <summary>
        /// Only the right edge is tested; x values below -480 never count as out of bounds.
        /// </summary>
        bool OutofBoundary(float x)
        {
            bool maxlimit = false;
            if (x > boundaryX)
            {
                maxlimit = true;
            }
            return maxlimit;
        }

        /// <summary>
        /// Viewport x or y outside 0..1, or a negative z (behind the camera), shows a fixed alert.
        /// The model stays where it was placed.
        /// </summary>
        void OutofBoundary(BaseInstance instance)
        {
            Vector3 screenPos = mainCamera.WorldToViewportPoint(instance.Root.transform.position);
            if (screenPos.x < 0 || screenPos.x > 1 || screenPos.y < 0 || screenPos.y > 1 || screenPos.z < 0)
            {
                DlgSimpleAlert.Open("当前元素已离开摄像头最佳可视区域插入元素，请注意调整");
            }
        }

        /// <summary>
        /// type 0 sets X, 1 sets Y, 2 sets Z; any other value changes nothing.
        /// </summary>
        void UpdateOffset(PageInstance page, int type, float value)
        {
            switch (type)
            {
                case 0:
                    offsetXDic[page] = value;
                    break;
                case 1:
                    offsetYDic[page] = value;
                    break;
                case 2:
                    offsetZDic[page] = value;
                    break;
            }
        }

        private void Instance_OnModelEventImport(object sender, ModelEventArgs e)
        {
        }

    }
}
