/*
 * Two delegate types: one takes an index, the other a from-to range.
 */
namespace PriviZo.MediaComponent {
	public delegate void DelegateFor(int i);

	public delegate void DelegateProcess(int from, int to);
}
