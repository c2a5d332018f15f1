/*
 * Moves the object back and forth by _moveOffset in local space while it is enabled, starting from
 * its position at enable time, and returns it there on disable.
 */
namespace PriviZo.ThreeDChart
{
	using DG.Tweening;
	using UnityEngine;

	public class LoopMove : MonoBehaviour
	{
		[SerializeField]
		Vector3 _moveOffset = Vector3.up;

		[SerializeField]
		float _moveTime = 1;

		[SerializeField]
		Ease _ease = Ease.OutQuad;

		[SerializeField]
		LoopType _loopType = LoopType.Yoyo;

		Tweener _tweener;
		void OnEnable()
		{
			Vector3 pos = transform.localPosition;
			// A loop count of -1 repeats forever; the kill callback restores the captured start
			// position.
			_tweener = transform.DOLocalMove(pos + _moveOffset, _moveTime).SetEase(_ease).SetLoops(-1, _loopType).OnKill(() =>
			{
				transform.localPosition = pos;
			});
		}

		void OnDisable()
		{
			if (_tweener != null)
			{
				_tweener.Kill(true);
				_tweener = null;
			}
		}
	}
}
