/*
 * Callback signatures, each passing one result object from a resource, texture, texture-list or
 * texture-update load.
 */
namespace MultiLoader.Data
{
    public delegate void LoadComplete(GarreLor.ResLoaderData data);

    public delegate void TextureUpdateComplete(TextureUpdateResult result);

    public delegate void LoadTextureComplete(TextureLoaderData data);

    public delegate void LoadTextureListComplete(TextureListLoaderData data);
}
