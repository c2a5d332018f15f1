namespace PriviZo.PPTParse
{
	/// <summary>
	/// 词云 (draw:3dwordcloud).
	/// </summary>
	public class LOSlideWordCloudData : LOSlideItemData
	{
	}
}
