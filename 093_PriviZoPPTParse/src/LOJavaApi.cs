namespace PriviZo.PPTParse
{
    /// <summary>
    /// The Android engine's bridge (LOAndroidPPTParser): on Android the Java side converts the deck
    /// and writes LoPageNum and lo{i}.embed.fodp, which FileDetecter watches for. Other players have
    /// no such engine and take the LOPPTParser path, so nothing is handed on here.
    /// </summary>
    public static class LOJavaApi
    {
        public static void Initialize(string tempPath)
        {
        }

        public static void AsyncParseAndRunScript(string filePath)
        {
        }
    }
}
