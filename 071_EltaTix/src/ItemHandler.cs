/*
 * Decides which 3D gizmos an item may use. Items with a RectTransform get every gizmo, while other
 * items lose the translate, rotate and scale gizmos while the PPT state machine is in Edit.
 */
using SylaTec;
using BasicOperation;

namespace EltaTix
{
    public class ItemHandler : PPTMouseEventHandler
    {
        public override bool GetGizmo3DEnabled(Gizmo3DKind kind)
        {
            bool enable = true;

            if (transform is UnityEngine.RectTransform)
            {
                return enable;
            }
           
            // Outside Edit every kind stays enabled, and Gizmo3DKind.None stays enabled in Edit
            // too.
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
            {
                switch (kind)
                {
                    case Gizmo3DKind.Translate:
                    case Gizmo3DKind.Rotate:
                    case Gizmo3DKind.Scale:
                        enable = false;
                        break;
                    case Gizmo3DKind.None:
                        break;
                }
            }
            return enable;
        }
    }
}
