/*
 * Wires a leaf-style frame onto a quad border. Init runs once from Awake: after Create is given
 * the prefab path, it looks up the leaf border and playback components on go, and an enclosing
 * UIBorderQuad among its parents. The string properties pass folder names straight through to the
 * playback component. Each LateUpdate copies the parent quad's BorderFactor onto the leaf border.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace _3DPPT_IMAGE
{
	public class UIBorderQuadLeafMediator : UIBorderMediator
	{
		public UIBorderQuadLeaf borderLeaf;
		public UIPlayBorderQuadLeaf playLeaf;

		public string leaf01
		{
			get{ return playLeaf.coner0Dir; }
			set{ playLeaf.coner0Dir = value; }
		}
		public string leaf02
		{
			get{ return playLeaf.edge0Dir; }
			set{ playLeaf.edge0Dir = value; }
		}
		public string leaf03
		{
			get{ return playLeaf.edge1Dir; }
			set{ playLeaf.edge1Dir = value; }
		}
		public string tail01
		{
			get{ return playLeaf.coner1Dir; }
			set{ playLeaf.coner1Dir = value; }
		}
		public string tail02
		{
			get{ return playLeaf.coner2Dir; }
			set{ playLeaf.coner2Dir = value; }
		}

		public float borderFactor
		{
			get{ return borderLeaf.BorderFactor; }
			set{ borderLeaf.BorderFactor = value; }
		}

		void Awake() {
			Init ();
		}

		public override void Init ()
		{
			if (init) return;
			init = true;
			Create("Prefab/ImageFrame/PhotoFrameQuadLeaf");
			borderLeaf = go.GetComponentInChildren<UIBorderQuadLeaf> ();
			playLeaf = go.GetComponent<UIPlayBorderQuadLeaf> ();
			followMediator = GetComponentInParent<UIBorderQuad> ();
		}

		UIBorderQuad followMediator;
		public override float GetBorderFactor ()
		{
			return followMediator.BorderFactor;
		}

		void LateUpdate() {
			if (followMediator != null) {
				float f = GetBorderFactor ();
				// Assigns only when the parent value differs, so an unchanged factor leaves
				// borderLeaf untouched.
				if (f != borderFactor) {
					borderFactor = f;
				}
			}
		}
	}
}
