using UnityEngine;
using UnityEngine.UI;

namespace GifPlugin
{
	/// <summary>
	/// Declares an empty class with only a public parameterless constructor.
	/// </summary>
	public class ZipHelper
	{
		public ZipHelper() {
		}
	}
}
