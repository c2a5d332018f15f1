/*
 * Empty animated dialog tagged with its prefab location through PrefabPath.
 */
using UnityEngine;

namespace RenleNix.UISystem
{
	[PrefabPath("Prefabs/EditorUI/VLTemplateView")]
	public class FrameworkTemplateView : FrameworkAnimateView
    {
    }
}
