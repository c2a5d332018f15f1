// Stands in for Unity's UnityEngine.UI.DefaultControls: makes the standard UI objects in code.
namespace UnityEngine.UI
{
    public static class DefaultControls
    {
        /// <summary>The sprites the controls may use; the image and raw image need none.</summary>
        public struct Resources
        {
        }

        private static GameObject CreateUIElementRoot(string name, Vector2 size)
        {
            GameObject child = new GameObject(name);
            RectTransform rectTransform = child.AddComponent<RectTransform>();
            rectTransform.sizeDelta = size;
            return child;
        }

        public static GameObject CreateImage(Resources resources)
        {
            GameObject go = CreateUIElementRoot("Image", new Vector2(100f, 100f));
            go.AddComponent<Image>();
            return go;
        }

        public static GameObject CreateRawImage(Resources resources)
        {
            GameObject go = CreateUIElementRoot("RawImage", new Vector2(100f, 100f));
            go.AddComponent<RawImage>();
            return go;
        }
    }
}
