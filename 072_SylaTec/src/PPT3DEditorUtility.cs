/*
 * Holds ABFolder, a public static folder name string that any code can read or reassign.
 */
namespace SylaTec
{
    /// <summary>
    /// 常用工具类
    /// </summary>
    public class PPT3DEditorUtility
    {
        public static string ABFolder = "3DPPTEditor";
    }
}
