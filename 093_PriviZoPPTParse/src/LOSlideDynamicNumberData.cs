namespace PriviZo.PPTParse
{
	/// <summary>
	/// 动态数字 (draw:3ddynamicnum): the item's own data is its decoded nd:e3d.
	/// </summary>
	public class LOSlideDynamicNumberData : LOSlideItemData
	{
	}
}
