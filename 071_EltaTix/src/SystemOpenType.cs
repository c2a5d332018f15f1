/*
 * Distinguishes opening by a 3dppt file from opening by a 3dppt process.
 */
namespace EltaTix
{
	public enum SystemOpenType
	{
		Open_3dppt_file,
		Open_3dppt_process
	}
}
