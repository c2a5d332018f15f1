/*
 * Gives a cheap pre-check for JSON text: after trimming, the first and last characters must be a
 * matching pair of braces or brackets.
 */
namespace GarreLor
{
    class JsonValidate
    {
        /// <summary>
        /// 验证json开始符号是否为｛或者[
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static bool IsJsonStart(string json)
        {
            if (!string.IsNullOrEmpty(json))
            {
                // Only CR, LF and space are trimmed; a leading tab makes the check fail.
                json = json.Trim('\r', '\n', ' ');
                if(json.Length > 1)
                {
                    char first = json[0];
                    char last = json[json.Length - 1];
                    return (first == '{' && last == '}') || (first == '[' && last == ']');
                }
            }

            return false;
        }
    }
}
