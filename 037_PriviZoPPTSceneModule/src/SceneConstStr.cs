/*
 * Holds compile-time constants: four JSON file names for scene data and one flag string; const
 * values are inlined into each caller at compile time.
 */
namespace PriviZo.PPTSceneModule
{
    public static class SceneConstStr
    {
        public const string SceneInfoFileName = "SceneInfo.json";
        public const string PPTSceneConfigFileName = "PPTSceneConfig.json";
        public const string CameraPointFileName = "CameraPoint.json";
        public const string PathPointFileName = "PathPoint.json";

        public const string TemporaryFlag = "Temp";
    }
}
