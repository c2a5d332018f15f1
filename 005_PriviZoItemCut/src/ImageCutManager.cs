/*
 * Tracks image crop sessions: at most one instance is current, and ConfirmCutting keeps finished
 * ones in a list where a new entry replaces any older one with the same item id. BeginCutImage
 * turns the item's cut mode into an aspect ratio, checks a minimum crop size, switches the shared
 * selection box to a white dashed style and starts the instance's cut. ConfirmCutting stores the
 * result, raises a snapshot event and hands the cut shape to the gizmo manager. ExitCutting and
 * RecoverImage undo a crop, and each path restores the selection box style saved on the instance.
 */
using PriviZo;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ItemCut
{
	public class ImageCutManager
	{
	    private static ImageCutManager _instance = null;
	    private static readonly object locker = new object();

		private Vector2 _cutImageLimitSize = Vector2.zero;

		private List<ImageCutInstance> _cutImageInstances = new List<ImageCutInstance>();
		public List<ImageCutInstance> CutImageInstances{ get { return _cutImageInstances; } }

		private ImageCutInstance _currentCutInstance = null;
		public ImageCutInstance CurentCutInstance{ get{ return _currentCutInstance; } }

		public Vector2 CutLimitImageSize{ get{ return _cutImageLimitSize; } }

		private ImageCutManager()
		{
		}

		~ImageCutManager()
		{
		}

		/// <summary>
		/// Double-checked locking: the outer test skips the lock once the manager exists, and the
		/// inner test stops two threads that both saw null from creating two managers.
		/// </summary>
		static public ImageCutManager Instance
		{
	       get
	       {
	            if (_instance == null)
	            {
					lock (locker)
					{
						if (_instance == null)
						{
							_instance = new ImageCutManager();
						}
					}
	            }
	            return _instance;
	       }
		}

		public void Release(){
			ExitCutting (_currentCutInstance);
			_cutImageInstances.Clear ();
		}

		/// <summary>
		/// cutInstance and its CutData must be non-null, because CutData is read before ImageCanCut
		/// runs its own null check. Free maps to no ratio, ByShape to 1:1 and InProportion to the
		/// ratio stored in the data.
		/// </summary>
		public bool BeginCutImage(ImageCutInstance cutInstance){
			bool result = false;
			ItemImgCutData itemCutData = cutInstance.CutData;
			CutProportionType cutProportionType = CutProportionType.None;
			if (itemCutData.CutMode == ImageCutMode.Free) {
				cutProportionType = CutProportionType.None;
			} else if (itemCutData.CutMode == ImageCutMode.ByShape) {
				cutProportionType = CutProportionType.InOneByOne;
			} else if (itemCutData.CutMode == ImageCutMode.InProportion) {
				cutProportionType = itemCutData.CutProportion;
			}
			if (ImageCanCut (cutInstance, cutProportionType)) {
				_currentCutInstance = cutInstance;

				BasicOperation.MonoSingletonBase<BasicOperation.EditorObjectSelection>.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxStyle = BasicOperation.ObjectSelectionBoxStyle.DashLine;

				BasicOperation.MonoSingletonBase<BasicOperation.EditorObjectSelection>.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxLineColor = Color.white;


				result = _currentCutInstance.UpdateCut ();
			}

			// Raised with the item id whether or not the cut started.
			ImageCutModuleEvent.OnSnapShotEvent?.Invoke (itemCutData.ItemId);

			return result;
		}

		public bool ConfirmCutting(bool isAutoConfirm = false){
			if (_currentCutInstance == null || !_currentCutInstance.CutData.IsCutting) {
				return false;
			}
			// An instance whose data or transform is gone is removed from the list and from being
			// current, and confirmation fails.
			if (_currentCutInstance.CutData == null || (_currentCutInstance.CutData != null && _currentCutInstance.CutData.TransModel == null)) {
				if (_cutImageInstances.Contains (_currentCutInstance)) {
					_cutImageInstances.Remove (_currentCutInstance);
				}
				_currentCutInstance = null;
				return false;
			}

			if (_currentCutInstance.CutShape != null && _currentCutInstance.CutShape.Root != null) {
				RectTransform cutShapeRect = _currentCutInstance.CutShape.Root.transform as RectTransform;
				if (cutShapeRect != null) {
					_currentCutInstance.CutData.CutSize = cutShapeRect.sizeDelta;
				}

				// A manual confirm is refused when LimitCutShapeSize returns true: the session
				// stays current and only the selection box style is restored. An auto confirm
				// skips this check.
				if(!isAutoConfirm){
					if (_currentCutInstance.LimitCutShapeSize ()) {
						RebackImageFrameStyle (_currentCutInstance);
						return false;
					}
				}
			}

			if (_cutImageInstances != null) {
				ImageCutInstance existInstance = null;
				foreach (ImageCutInstance cutInstance in _cutImageInstances) {
					// Matching is by ItemId: an earlier entry for the same item is removed, and
					// the current instance is appended at the end in both branches.
					if (cutInstance.CutData.ItemId == _currentCutInstance.CutData.ItemId) {
						existInstance = cutInstance;
						break;
					}
				}
				if (existInstance != null) {
					_cutImageInstances.Remove (existInstance);
					_cutImageInstances.Add (_currentCutInstance);
				} else {
					_cutImageInstances.Add (_currentCutInstance);
				}
			}

			if (_currentCutInstance.CutData.IsCutting) {
				_currentCutInstance.FinishCut ();

				// The shape root is captured before the current instance is cleared below, because
				// after that it can no longer be reached here.
				List<GameObject> attachList = new List<GameObject> ();
				attachList.Add (_currentCutInstance.CutShape.Root);

				if (_currentCutInstance != null) {
					ImageCutModuleEvent.OnSnapShotEvent?.Invoke (_currentCutInstance.CutData.ItemId);
				}

				RebackImageFrameStyle (_currentCutInstance);
				_currentCutInstance = null;

				BasicOperation.MonoSingletonBase<BasicOperation.EasyGizmoManager>.Instance.Attach2Target (attachList, true);
			}
			return true;
		}

		public void RecoverImage(ImageCutInstance cutInstance){
			if (cutInstance != null) {
				cutInstance.RecoverImage ();
				cutInstance.CutData.IsCutting = false;

				RebackImageFrameStyle (cutInstance);
			}
		}

		public bool ExitCutting(ImageCutInstance cutInstance = null){
			if (cutInstance == null) {
				return false;
			}
			// The instance becomes current only for the undo and is cleared at the end, so exiting
			// any instance also ends whatever session was current.
			_currentCutInstance = cutInstance;
			RecoverImage (_currentCutInstance);
			if(_currentCutInstance.CutData.IsFrameExist){
				_currentCutInstance.SetFrameState (true);
			}
			RebackImageFrameStyle (_currentCutInstance);
			_currentCutInstance.CutData.TransModel.localRotation = Quaternion.Euler (_currentCutInstance.CutData.ImgoriginLocalRot);
			_currentCutInstance = null;
			return true;
		}
		/// <summary>
		/// 特殊移除cutInstance
		/// </summary>
		/// <param name="itemId">Item id.</param>
		public void RemoveCutInstance(string itemId)
		{
			if (string.IsNullOrEmpty (itemId))
				return;

			if (_cutImageInstances == null)
				return;

			// Walks backwards so that removing an entry does not shift the entries still to be
			// visited; every entry with the matching id is removed.
			for (int i = _cutImageInstances.Count - 1; i >= 0; i--) {
                ImageCutInstance instance = _cutImageInstances[i];
                if (instance.CutData.ItemId == itemId) {
					_cutImageInstances.Remove(instance);
				}
			}

		}
		private bool ImageCanCut(ImageCutInstance imgCut, CutProportionType pType){
			if (imgCut == null || imgCut.CutData == null) {
				return false;
			}
			// The minimum size is written to the instance before any check, so it is set even when
			// the cut is refused; the manager's own copy is stored only on success.
			Vector2 limitSize = CalculateLimitSize (imgCut, pType);
			imgCut.cutLimitWidth = limitSize.x;
			imgCut.cutLimitHeight = limitSize.y;
			bool result = true;
			RectTransform itemTrans = imgCut.CutData.TransModel as RectTransform;
			if (itemTrans == null)
				return false;
			// For an item that is already cut, the checks work on the cut shape's root, moved for
			// a moment under the model's parent. Each later exit puts it back under the model with
			// identity rotation.
			if (imgCut.CutData.IsCutted && imgCut.CutShape != null) {
				itemTrans = imgCut.CutShape.Root.transform as RectTransform;
				itemTrans.SetParent (imgCut.CutData.TransModel.parent);
			}
			Quaternion originRot = itemTrans.localRotation;
			if (imgCut.operateType == ItemCutOperate.ScaleStart || imgCut.operateType == ItemCutOperate.ScaleEnd) {//不支持缩放的时候
				// Screen size is measured only when the converted image size is under the limit on
				// either axis. The cut is refused only when the screen size is also under it on
				// either axis, with index 0 read as width and index 1 as height.
				if (imgCut.CutData.CutImageConvertSize.x < limitSize.x || imgCut.CutData.CutImageConvertSize.y < limitSize.y) {

					Vector2 currentSize = Vector2.zero;

					currentSize.x = BasicOperation.BoundsManager.Instance.GetTransSizetInScreen(new List<Transform>{ imgCut.CutData.TransModel })[0];

					currentSize.y = BasicOperation.BoundsManager.Instance.GetTransSizetInScreen(new List<Transform>{ imgCut.CutData.TransModel })[1];

					if (currentSize.x < limitSize.x || currentSize.y < limitSize.y) {
						if (!imgCut.CutData.IsNewCreateElementCut) {
							// true reports the item as too small and false clears that report;
							// newly created elements raise neither.
							ImageCutModuleEvent.OnShowAlertEvent?.Invoke (imgCut.CutData.ItemId, true);
						}
						if (imgCut.CutData.IsCutted && imgCut.CutShape != null) {
							itemTrans.SetParent (imgCut.CutData.TransModel);
							itemTrans.localRotation = Quaternion.identity;
						}
						return false;
					} else {
						if (!imgCut.CutData.IsNewCreateElementCut) {
							ImageCutModuleEvent.OnShowAlertEvent?.Invoke (imgCut.CutData.ItemId, false);
						}
					}
				}
			}
			if (imgCut.CutData.IsCutted) {
				itemTrans.SetParent (imgCut.CutData.TransModel);
				itemTrans.localRotation = Quaternion.identity;
			} else {
				itemTrans.localRotation = originRot;
			}
			_cutImageLimitSize = limitSize;

			return result;
		}

		/// <summary>
		/// Minimum crop size: 30 by 30 by default, 40 by 30 for 4:3 and 64 by 36 for 16:9. For the
		/// original-image ratio the height is 30 and the width is 30 times the longer side over the
		/// shorter side, so 800 by 400 and 400 by 800 both give 60 by 30.
		/// </summary>
		public Vector2 CalculateLimitSize(ImageCutInstance imgCut, CutProportionType pType){
			Vector2 result = Vector2.zero;
			result.x = 30f;
			if (pType == CutProportionType.InSixteenByNine) {
				result.y = 36f;
			} else {
				result.y = 30f;
			}
			switch (pType) {
			case CutProportionType.InFourByThree:
				result.x = result.y * 4f / 3f;
				break;
			case CutProportionType.InSixteenByNine:
				result.x = result.y * 16f / 9f;
				break;
			case CutProportionType.InOriginImage:
				if (imgCut.CutData.ImgWidth > imgCut.CutData.ImgHeight) {
					result.x = result.y * imgCut.CutData.ImgWidth / imgCut.CutData.ImgHeight;
				} else {
					result.x = result.y * imgCut.CutData.ImgHeight / imgCut.CutData.ImgWidth;
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns false only for a null instance; otherwise it copies back the box style and line
		/// colour that the instance holds.
		/// </summary>
		private bool RebackImageFrameStyle(ImageCutInstance cutInstance){
			if (cutInstance == null) {
				return false;
			}
			BasicOperation.MonoSingletonBase<BasicOperation.EditorObjectSelection>.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxStyle = cutInstance.selectionBoxStyle;

			BasicOperation.MonoSingletonBase<BasicOperation.EditorObjectSelection>.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxLineColor = cutInstance.selectionBoxLineColor;

			return true;
		}
	}
}
