/*
 * Creates the two-layer frame prefab once per instance and exposes its border quad, angle quad and
 * extra-layer parent to the item that fills them.
 */
using UnityEngine;

///<summary>
///三层相册边框 6112
///</summary>
namespace _3DPPT_IMAGE
{
    public class UIBorderQuad2LayerMediator : UIBorderMediator
    {
        public UIBorderQuad border;
        public UIBorderQuad angle;

        void Awake()
        {
            Init();
        }
        public override void Init()
        {
            // Awake and the item's explicit Init both call here; the flag turns the later call
            // into a no-op.
            if (init)
                return;
            init = true;
            Create("Prefab/ImageFrame/PhotoFrameQuad2Layer");
            var comp = go.GetComponent<UIBorderQuad2Layer>();
            border = comp.border;
            angle = comp.angle;
            additionalLayerParent = comp.additionalLayerParent;//得出了额外边框。
        }
        public override float GetBorderFactor()
        {
            return border.BorderFactor;
        }

    }

}
