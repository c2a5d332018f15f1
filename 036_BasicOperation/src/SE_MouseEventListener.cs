/*
 * Update polls the left button each frame and invokes the down or up multicast delegates that were
 * registered through the Add and Del methods.
 */
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// Tells its listeners when the left mouse button goes down or up.
    /// </summary>
    public class SE_MouseEventListener : MonoSingletonBase<SE_MouseEventListener>
    {
        public delegate void MouseEventDelegate();

        private MouseEventDelegate _onLButtonDown;
        private MouseEventDelegate _onLButtonUp;

        public void AddLButtonDownDelegate(MouseEventDelegate handler)
        {
            // Delegates combine, so adding one method twice calls it twice, and each Del removes
            // only one copy.
            _onLButtonDown += handler;
        }

        public void DelLButtonDownDelegate(MouseEventDelegate handler)
        {
            _onLButtonDown -= handler;
        }

        public void AddLButtonUpDelegate(MouseEventDelegate handler)
        {
            _onLButtonUp += handler;
        }

        public void DelLButtonUpDelegate(MouseEventDelegate handler)
        {
            _onLButtonUp -= handler;
        }

        private void Update()
        {
            // Both checks run every frame, so a press and a release caught in the same frame fire
            // down and then up.
            if (Input.GetMouseButtonDown(0) && _onLButtonDown != null)
            {
                _onLButtonDown();
            }
            if (Input.GetMouseButtonUp(0) && _onLButtonUp != null)
            {
                _onLButtonUp();
            }
        }
    }
}
