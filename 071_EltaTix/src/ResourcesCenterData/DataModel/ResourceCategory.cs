namespace EltaTix.ResourcesCenterData.DataModel
{
	public enum ResourceCategory
	{
		None = -1,
		/// <summary>
		/// Values count up from None at -1, so Course is 0.
		/// </summary>
		Course, //课程
		ThreeD,		//3D幻灯片
		SubjectTool,//学科工具
		MultiMedia, //多媒体资源
		BaseExercises,//知识例题
		ColorfulExercises //趣味习题
	}
}
