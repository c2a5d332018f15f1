/*
 * Holds a Lexer together with a return flag and next-state and state-stack integers.
 */
namespace PriviZo.ActionComponent
{
	internal class FsmContext
	{
		public bool Return;
		public int NextState;
		public Lexer L;
		public int StateStack;
	}
}
