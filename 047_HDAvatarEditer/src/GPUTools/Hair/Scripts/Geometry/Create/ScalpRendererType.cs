/*
 * Selects whether the scalp is drawn by a static or a skinned mesh renderer.
 */
namespace GPUTools.Hair.Scripts.Geometry.Create
{
    public enum ScalpRendererType
    {
        /// <summary>
        /// 渲染器类型：静态网格渲染器。
        /// 使用静态网格渲染器来渲染头皮和发根分布。
        /// </summary>
        Mesh,
        SkinnedMesh
    }
}
