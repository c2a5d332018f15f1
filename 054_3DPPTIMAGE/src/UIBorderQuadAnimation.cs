/*
 * On Awake, loads the ItemPhotoWall prefab from the asset bundle at ImageCompInitialize's abPath,
 * parents a copy of it under this object and keeps its UIBorderQuadLeaf and UIPlayBorderQuadLeaf.
 * The string properties pass straight through to the play component's direction fields, and
 * borderFactor writes the leaf's factor, so none of them can be used before Awake has run.
 */
using ND3DPPTCommon;
using UnityEngine;

namespace _3DPPT_IMAGE
{
    public class UIBorderQuadAnimation : MonoBehaviour
    {
        public UIBorderQuadLeaf borderQuad;
        private UIPlayBorderQuadLeaf playBorder;

        public string leaf01
        {
            // leaf01 maps to coner0Dir, leaf02 to edge0Dir, leaf03 to edge1Dir, tail01 to
            // coner1Dir and tail02 to coner2Dir.
            get { return playBorder.coner0Dir; }
            set { playBorder.coner0Dir = value; }
        }


        public string leaf02
        {
            get { return playBorder.edge0Dir; }
            set { playBorder.edge0Dir = value; }
        }

        public string leaf03
        {
            get { return playBorder.edge1Dir; }
            set { playBorder.edge1Dir = value; }
        }

        public string tail01
        {
            get { return playBorder.coner1Dir; }
            set { playBorder.coner1Dir = value; }
        }

        public string tail02
        {
            get { return playBorder.coner2Dir; }
            set { playBorder.coner2Dir = value; }
        }

        public float borderFactor
        {
            set { borderQuad.BorderFactor = value; }
        }

        void Awake()
        {
            string abPath = Singleton<ImageCompInitialize>.Instance.abPath;
            GameObject prefab = LoadAB.GetPrefabFromAB(abPath, "Assets/Resources/Prefab/ItemPhotoWall.prefab");
            GameObject go = Instantiate(prefab);
            go.transform.SetParent(transform);
            borderQuad = go.GetComponent<UIBorderQuadLeaf>();
            playBorder = go.GetComponent<UIPlayBorderQuadLeaf>();
        }
    }
}
