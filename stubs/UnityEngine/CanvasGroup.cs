// Stands in for Unity's UnityEngine.CanvasGroup: alpha, interactable and raycast blocking for a UI subtree; the UI controls and raycasts honour it.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1.0f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;

        internal bool ignoreParentGroups { get; set; }
    }
}
