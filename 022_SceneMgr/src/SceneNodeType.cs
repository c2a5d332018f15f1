/*
 * Node kinds used by SceneUtil's string conversions. Every member except Unknown has its own
 * string in SceneNodeType2String. The numbers do not match Scene.SceneNodeType.
 */
namespace SceneMgr
{
    /// <summary>
    /// 场景结点类型
    /// </summary>
    public enum SceneNodeType
    {
        /// <summary>
        /// Returned by String2SceneNodeType for any unrecognised string.
        /// </summary>
        Unknown = 0,
        Empty = 1,
        Camera = 2,
        Model = 3,
        Partical = 4,
        UnityScene = 5,
        SkeletalModel = 6,
        Link3DP = 7,
        Copy3DP = 8,
        VoxelTerrain = 9,
        Environment = 10,
        Animal = 11,
        Character = 12,
        Effect = 13,
        GUI = 14,
        _3DPPT = 15,
        Panorama = 16,
        MultiPrecisionScene = 17,
        MultiPrecisionModel = 18,
        Shoe = 19,
        PDF = 20,
        PostEffect = 21,
        EPub = 22,
        Module = 23,
        Instance = 24,
        PartScene = 25,
        LightMap = 26,
    }
}
