/*
 * Keeps at most one active IDragCreate. Registering a new one cancels the previous one, and
 * unregistering clears the slot only if that same instance still holds it.
 */
using UnityEngine;

namespace EltaTix
{
    class DragCreateUtility
    {
        static private IDragCreate _dragCreate = null;

        public static void Regeist(IDragCreate drag)
        {
            if (_dragCreate != null)
            {
                _dragCreate.Cancel();
            }
            _dragCreate = drag;
        }
        public static void Unregeist(IDragCreate drag)
        {
            if (_dragCreate == drag)
            {
                _dragCreate = null;
            }
        }
    }
}
