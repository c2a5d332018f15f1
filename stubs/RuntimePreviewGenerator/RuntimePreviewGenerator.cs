// Stands in for Runtime Preview Generator's RuntimePreviewGenerator: renders a model or a material into a preview
// texture. Nothing is rendered here, so the preview is a blank texture of the asked size.
using UnityEngine;

public static class RuntimePreviewGenerator
{
    public static Texture2D GenerateModelPreview(Transform model, int width = 64, int height = 64, bool shouldCloneModel = false)
    {
        return new Texture2D(width, height);
    }

    public static Texture2D GenerateMaterialPreview(Material material, PrimitiveType previewObject, int width = 64, int height = 64)
    {
        return new Texture2D(width, height);
    }
}
