/*
 * Spins the object endlessly in local space while it is enabled and restores its earlier rotation
 * when the tween is killed on disable.
 */
namespace PriviZo.ThreeDChart
{
	using DG.Tweening;
	using UnityEngine;

	public class LoopRotate : MonoBehaviour
	{
		[SerializeField]
		Vector3 _rotateAngle = new Vector3(0, 540, 0);

		[SerializeField]
		float _rotateTime = 1;

		[SerializeField]
		Ease _ease = Ease.InOutQuad;

		/// <summary>
		/// FastBeyond360 lets the target pass a full turn, so the default 540 degrees is turned in
		/// full.
		/// </summary>
		[SerializeField]
		RotateMode _rotateMode = RotateMode.FastBeyond360;

		/// <summary>
		/// Incremental adds the rotation again on each loop, so the object keeps turning one way
		/// instead of rewinding.
		/// </summary>
		[SerializeField]
		LoopType _loopType = LoopType.Incremental;

		Tweener _tweener;
		void OnEnable()
		{
			Vector3 localRoate = transform.localRotation.eulerAngles;
			_tweener = transform.DOLocalRotate(_rotateAngle, _rotateTime, _rotateMode).SetEase(_ease).SetLoops(-1, _loopType).OnKill(() =>
			{
				transform.localRotation = Quaternion.Euler(localRoate);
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
