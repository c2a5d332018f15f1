/*
 * Separate node-kind enum in namespace Scene. Its numbers differ from SceneMgr.SceneNodeType
 * (Model is 1 here but 3 there), so casting between them is wrong.
 */
namespace Scene
{
    public enum SceneNodeType
    {
        Unknown = 0,
        Model = 1,
        Effect = 2,
        SkeletalModel = 3,
        Scene = 4,
        Environment = 5,
        Bag = 6,
        Shoe = 7,
        Building = 8,
        Animal = 9,
        Character = 10,
        GUI = 11,
        _3DP = 12,
        Text = 13,
        Camera = 14,
        Empty = 15,
        _3DPPT = 16,
        VoxelTerrain = 17,
        _3DPRoot = 18,
        Weather = 19,
    }
}
