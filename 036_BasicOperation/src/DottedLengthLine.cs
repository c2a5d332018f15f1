using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

namespace BasicOperation
{
    /// <summary>
    /// One size label of the scale controller: the dotted line beside a bounds edge (0 to 3 the
    /// bottom edges, 4 the height), the text with its length, and where the text sits.
    /// </summary>
    public class DottedLengthLine
    {
        /// <summary>
        /// The side each edge's line is moved to, away from the box: back, right, front, left, and
        /// right for the height.
        /// </summary>
        private static readonly Vector3[] EdgeOffsets =
        {
            Vector3.back, Vector3.right, Vector3.forward, Vector3.left, Vector3.right,
        };

        public int id;
        public Text SizeText;
        public Vector3 CenterVec;
        public VectorLine VecLine;
        public RectTransform VecTrans;

        public DottedLengthLine(int index)
        {
            id = index;
        }

        public string Name
        {
            get { return "DottedLengthLine" + id; }
        }

        public Vector3 AsixOffset
        {
            get { return id >= 0 && id < EdgeOffsets.Length ? EdgeOffsets[id] : Vector3.zero; }
        }

        public void SetVisible(bool visible)
        {
            if (VecTrans != null)
            {
                VecTrans.gameObject.SetActive(visible);
            }
            if (SizeText != null)
            {
                SizeText.gameObject.SetActive(visible);
            }
        }
    }
}
