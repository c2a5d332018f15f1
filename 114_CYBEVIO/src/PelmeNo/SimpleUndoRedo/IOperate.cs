/*
 * Contract for an undoable operation that can be executed and reversed.
 */
namespace PelmeNo.SimpleUndoRedo
{
	public interface IOperate
	{
		bool IsCanExecute();

		void SetOperateData(object data=null);

		void Execute();

		void UnExecute();
	}
}
