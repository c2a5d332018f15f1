/*
 * Lists two texture kinds, Texture and Rtexture, for use within the resource manager.
 */
namespace ResourceManager
{
    public enum TexType { Texture, Rtexture }
}
