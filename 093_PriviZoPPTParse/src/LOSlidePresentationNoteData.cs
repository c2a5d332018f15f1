namespace PriviZo.PPTParse
{
	/// <summary>
	/// 备注：a page's speaker notes (presentation:notes), read as a text frame; it is checked before
	/// plain text because it is one.
	/// </summary>
	public class LOSlidePresentationNoteData : LOSlideTextData
	{
	}
}
