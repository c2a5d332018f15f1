/*
 * Checks the shape of text before JSON parsing: after trimming CR, LF and spaces, text of at least
 * two characters must start and end with matching braces or brackets.
 */
namespace ResTransfer.Common
{
	internal class JsonValidate : object
	{
		public static bool IsJsonStart(string json)
		{
			if (!string.IsNullOrEmpty(json))
			{
				json = json.Trim(new char[] { '\r', '\n', ' ' });
				if (json.Length > 1)//长度要求===长度1，则不满足要求
				{
					char start = json[0];
					char end = json[json.Length - 1];
					return (start == '{' && end == '}') || (start == '[' && end == ']');
				}
			}
			return false;
		}
	}
}
