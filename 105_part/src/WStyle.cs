/// <summary>
/// The window styles WinWindow shows; NORMAL, MINISIZE and FULLSCREEN go to ShowWindow as its show command.
/// </summary>
public enum WStyle
{
	NORMAL = 1,
	MINISIZE = 2,
	MAXSIZE = 3,
	FULLSCREEN = 5,
}
