namespace PriviZo.PPTParse
{
	/// <summary>
	/// 点击事件 (draw:3daction): the item's own data is its decoded nd:e3d.
	/// </summary>
	public class LOSlideActionData : LOSlideItemData
	{
	}
}
