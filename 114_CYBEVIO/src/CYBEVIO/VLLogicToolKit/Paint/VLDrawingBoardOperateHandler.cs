/*
 * Closes the drawing board: a mouse press on this object or a click on its close button hides the
 * nearest VLDrawingBoardTransformHandler on it or its parents.
 */
namespace CYBEVIO.VLLogicToolKit.Paint
{
    using UnityEngine;

    public class VLDrawingBoardOperateHandler : MonoBehaviour
    {
        public void OnMouseDown()
        {
            OnBtnClose();
        }

        public void OnBtnClose()
        {
            var transformHandler = GetComponentInParent<VLDrawingBoardTransformHandler>();
            if (transformHandler)
            {
                transformHandler.Hide();
            }
        }
    }
}
