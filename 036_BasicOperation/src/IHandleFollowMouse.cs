using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// A 2D handle that follows the mouse while it is dragged.
    /// </summary>
    public interface IHandleFollowMouse
    {
        void OnMouseDown(RectTransform followTran);
        void OnFollowMouse();
        void OnFollowEnd();
    }
}
