/*
 * Builds a plain quad frame once: after Create, it keeps go's UIBorderQuad, whose factor it
 * reports, and uses the child UIBorderQuadRect's RectTransform as additionalLayerParent.
 */
using UnityEngine;

namespace _3DPPT_IMAGE
{
	public class UIBorderQuadMediator : UIBorderMediator
	{
		public UIBorderQuad border;
		void Awake() {
			Init ();
		}

		public override void Init ()
		{
			if (init) return;
			init = true;
			Create("Prefab/ImageFrame/PhotoFrameQuad");
			border = go.GetComponent<UIBorderQuad> ();
			additionalLayerParent = go.GetComponentInChildren<UIBorderQuadRect> ().cachedRectTransform;
		}

		public override float GetBorderFactor ()
		{
			return border.BorderFactor;
		}
	}
}
