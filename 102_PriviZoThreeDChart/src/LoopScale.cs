/*
 * Pulses the object's scale between its size at enable time and _scale times that size, and
 * restores the original scale on disable.
 */
namespace PriviZo.ThreeDChart
{
	using DG.Tweening;
	using UnityEngine;

	public class LoopScale : MonoBehaviour
	{
		[SerializeField]
		float _scale = 0.5f;

		[SerializeField]
		float _scaleTime = 1;

		[SerializeField]
		Ease _ease = Ease.InOutQuad;

		[SerializeField]
		LoopType _loopType = LoopType.Yoyo;

		Tweener _tweener;
		void OnEnable()
		{
			Vector3 localScale = transform.localScale;
			// With the default 0.5 and Yoyo, the object shrinks to half its size and grows back,
			// again and again.
			_tweener = transform.DOScale(localScale * _scale, _scaleTime).SetEase(_ease).SetLoops(-1, _loopType).OnKill(() =>
			{
				transform.localScale = localScale;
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
