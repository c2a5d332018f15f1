/*
 * Local loader settings that resolve names through ShoeEditorUtility's repository lookup.
 */
namespace ShoeCore
{
	public class LocalDefaultSettings : ResourceManager.LocalLoaderSettings
	{
		public override object FindGameObjectByName(string name)
		{
			return ShoeEditorUtility.FindGameObjectByName(name);
		}
	}
}
