/*
 * Draws, for one item, a shadow image and a center marker on the gizmo canvas, plus a 3D line
 * joining the item to its shadow. Awake loads the line material, both UI prefabs and three texture
 * sets from one asset bundle, then parents copies of the prefabs under the gizmo canvas. Each
 * Update copies the item's position into ItemsPos, clears the line in Edit state, then projects
 * item and shadow to screen, places both markers and rebuilds the line. SetLineTex and
 * SetShadowTex choose which loaded textures the line and images use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using BasicOperation;
using ND3DPPTCommon;
using SylaTec;
using CanvasPlugin;
namespace EltaTix
{
	public class ItemShadow : MonoBehaviour
	{
		private VectorLine _line;
		private readonly List<Vector3> vecSet = new List<Vector3>();
		private Material _lineMt;
		/// <summary>
		/// Depth below this object's local origin, in its local y, where the shadow sits; it also
		/// drives the shadow's screen scale.
		/// </summary>
		public float _height;
		private bool _bshow = false;
		private GameObject _itemShadowObj;
		private RectTransform _itemShadowRect;
		private GameObject _itemCenterObj;
		private RectTransform _itemCenterRect;
		/// <summary>
		/// While true, Update shows the out-of-view toast on every frame the item's screen point is
		/// off screen.
		/// </summary>
		private bool _currSelect = false;
		public bool CurrSelect
		{
			set { _currSelect = value; }
			get { return _currSelect; }
		}

		//当前可交互的贴图
		private Texture2D _currItemLineTex;
		private Texture2D _currItemDashTex;
		private Texture2D _currItemCenterTex;
		private Texture2D _currItemShadowTex;

		//其他不可交互的贴图
		private Texture2D _otherItemLineTex;
		private Texture2D _otherItemDashTex;
		private Texture2D _otherItemCenterTex;
		private Texture2D _otherItemShadowTex;

		//相同模型组阴影贴图
		private Texture2D _sameItemShadowTex;

		private Camera _gizmoCam = null;
		private Camera _lineCam = null;
		public Camera LineCam
		{
			set { _lineCam = value; }
			get { return _lineCam; }
		}
		/// <summary>
		/// World position used for item and shadow; Update overwrites it from Item each frame when
		/// Item is set, otherwise it keeps the value assigned through ItemsPos.
		/// </summary>
		private Vector3 _itemsPos;
		public Vector3 ItemsPos
		{
			set { _itemsPos = value; }
			get { return _itemsPos; }
		}
		private Material _shadowMat = null;

		private GameObject _item = null;
		public GameObject Item
		{
			get { return _item; }
			set { _item = value; }
		}
		/// <summary>
		/// Chosen by SetLineTex and null until it runs, so a line built before that call is given
		/// no texture here.
		/// </summary>
		private Texture2D _lineTex = null;
		private Texture2D _centerTex = null;
		private Texture2D _dashTex = null;

		void Awake()
		{
			string bundlePath = System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/editrender.ab");

			// The loaded material is copied so that SetLineTex changes textures on this
			// component's material only, not on the asset from the bundle.
			_lineMt = Instantiate<Material>(LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Material>(bundlePath, "Shaders/LineShowOcclusion"));
			GameObject itemShadow = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(bundlePath, "ItemShadow");
			GameObject itemCenter = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(bundlePath, "ItemCenter");

			_currItemLineTex = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(bundlePath, "Line_Orange");
			_currItemDashTex = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(bundlePath, "Dash_Orange");
			_currItemShadowTex = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(bundlePath, "Shadow_Orange");
			_currItemCenterTex = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(bundlePath, "ItemCenter_Yellow");

			_otherItemLineTex = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(bundlePath, "Line_Blue");
			_otherItemDashTex = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(bundlePath, "Dash_Blue");
			_otherItemShadowTex = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(bundlePath, "Shadow_Blue");
			_otherItemCenterTex = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(bundlePath, "ItemCenter_Blue");

			_sameItemShadowTex = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(bundlePath, "Shadow_Green");

			_lineMt.mainTexture = _currItemLineTex;
			_lineMt.SetTexture("_OcclusionTex", _currItemDashTex);

			// The prefab is deactivated before copying so each copy starts hidden; DrawLineShadow
			// later shows it only while its point is on screen.
			itemShadow.SetActive(false);
			_itemShadowObj = Instantiate<GameObject>(itemShadow);
			_itemShadowObj.layer = LayerMask.NameToLayer("GizmoLayer");
			_itemShadowRect = _itemShadowObj.transform as RectTransform;

			itemCenter.SetActive(false);
			_itemCenterObj = Instantiate<GameObject>(itemCenter);
			_itemCenterObj.layer = LayerMask.NameToLayer("GizmoLayer");
			_itemCenterRect = _itemCenterObj.transform as RectTransform;

			_gizmoCam = BasicOperation.CameraManager.Instance.GizmoCam;

			// Passing false keeps the prefab's local layout instead of preserving its world
			// placement under the canvas.
			_itemShadowObj.transform.SetParent(EasyGizmoManager.Instance.GizmoCanvas.transform, false);
			_itemShadowObj.transform.rotation = Quaternion.identity;

			_itemCenterObj.transform.SetParent(EasyGizmoManager.Instance.GizmoCanvas.transform, false);
			_itemCenterObj.transform.rotation = Quaternion.identity;
			if(_shadowMat != null)
			{
				_itemShadowObj.GetComponent<UnityEngine.UI.RawImage>().material = _shadowMat;
			}
		}

		void Update()
		{
			if(_item != null)
			{
				_itemsPos = _item.transform.position;
			}
			// In Edit state the current line is destroyed first, and DrawLineShadow below builds a
			// fresh one in the same frame.
			if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
			{
				RefreshLine();
			}
			CalcShadowPos();
			DrawLineShadow();
			if(_currSelect)
			{
				CheckItemPos();
			}
		}

		/// <summary>
		/// The two UI copies live under the gizmo canvas, not under this object, so they are
		/// destroyed here explicitly.
		/// </summary>
		void OnDestroy()
		{
			if (_itemShadowObj != null)
			{
				Destroy(_itemShadowObj);
			}
			if(_itemCenterObj != null)
			{
				Destroy(_itemCenterObj);
			}
			if(vecSet != null)
			{
				vecSet.Clear();
			}
			VectorLine.Destroy(ref _line);
		}

		public bool bShow
		{
			set
			{
				_bshow = value;
			}
		}

		void CheckItemPos()
		{
			if(_item != null)
			{
				Vector3 screenPos = SylaTec.CameraManager.MainCamera.WorldToScreenPoint(_item.transform.position);
				// Only x and y are tested against the screen size; for example a point at (-5,
				// 300) counts as out.
				bool bOut = screenPos.x < 0 || screenPos.y < 0 || screenPos.x > Screen.width || screenPos.y > Screen.height;
				if (bOut)
				{
					DlgToast.ShowToast(MultiLanguageDef.ItemPosition_OutOfView);
				}
			}
		}
		public Material GetShadowMaterial()
		{
			RawImage rawImage = _itemShadowObj.GetComponent<RawImage>();
			if(rawImage != null)
			{
				return rawImage.material;
			}
			return null;
		}

		/// <summary>
		/// Applies the material to the shadow image at once; it is held in _shadowMat, which Awake
		/// applies, only when the shadow object has no RawImage.
		/// </summary>
		public void SetShadowMaterial(Material mat)
		{
			RawImage rawImage = _itemShadowObj.GetComponent<RawImage>();
			if (rawImage != null)
			{
				rawImage.material = mat;
			}
			else
			{
				_shadowMat = mat;
			}
		}
	
		//同一组item  贴图设置为黄色, 不同组设置为蓝色
		//同一组的阴影设置为绿色
		public void SetLineTex(bool same)
		{
			if(same)
			{
				_lineTex = _currItemLineTex;
				_dashTex = _currItemDashTex;
				_centerTex = _currItemCenterTex;
			}
			else
			{
				_lineTex = _otherItemLineTex;
				_dashTex = _otherItemDashTex;
				_centerTex = _otherItemCenterTex;
			}

			if(_line != null)
			{
				_line.texture = _lineTex;
			}
			if(_lineMt != null)
			{
				_lineMt.mainTexture = _lineTex;
				_lineMt.SetTexture("_OcclusionTex", _dashTex);
			}
			if (_itemCenterObj != null)
			{
				RawImage rawImg = _itemCenterObj.GetComponent<RawImage>();
				rawImg.texture = _centerTex;
			}
		}

		//type:  0 当前选中  1 不同组   2 相同组
		public void SetShadowTex(int type)
		{
			RawImage rawImage = _itemShadowObj.GetComponent<RawImage>();
			switch (type)
			{
				case 0:
					rawImage.texture = _currItemShadowTex;
					break;
				case 1:
					rawImage.texture = _otherItemShadowTex;
					break;
				case 2:
					rawImage.texture = _sameItemShadowTex;
					break;
				default:
					break;
			}
		}

		private void CalcShadowPos()
		{
		}

		public void DrawLineShadow()
		{
			Quaternion quat = base.transform.rotation;
			// The item is moved into this object's local space and its y replaced by -_height,
			// keeping x and z; for example local (1, 3, 2) with height 0.5 puts the shadow at (1,
			// -0.5, 2).
			Vector3 BackPos = base.transform.InverseTransformPoint(_itemsPos);
			Vector3 _itemShadowPos = base.transform.TransformPoint(new Vector3(BackPos.x, -_height, BackPos.z));

			Camera cam = SylaTec.CameraManager.MainCamera;
			Vector3 screenPos = cam.WorldToScreenPoint(_itemsPos);
			Vector3 screenShadowPos = cam.WorldToScreenPoint(_itemShadowPos);

			// Markers move only when the main camera has a ViewCanvasComp; otherwise they keep
			// their last placement.
			ViewCanvasComp viewCanvas = cam.gameObject.GetComponent<ViewCanvasComp>();
			if (viewCanvas != null)
			{
				Vector2 localPos = Vector3.zero;
				localPos = viewCanvas.GetScreenPos(screenPos.x, screenPos.y, Screen.width, Screen.height);
				_itemCenterRect.anchoredPosition3D = new Vector3(localPos.x, localPos.y, -1);

				// A negative z means the point is behind the camera, so the marker is hidden even
				// if x and y fall inside the screen.
				bool bOut = screenPos.z < 0 || screenPos.x < 0 || screenPos.y < 0 || screenPos.x > Screen.width || screenPos.y > Screen.height;
				_itemCenterRect.gameObject.SetActive(!bOut);
				

				Vector2 localShadowPos = Vector3.zero;
				localShadowPos = viewCanvas.GetScreenPos(screenShadowPos.x, screenShadowPos.y, Screen.width, Screen.height);
				_itemShadowRect.anchoredPosition3D = new Vector3(localShadowPos.x, localShadowPos.y, -1);

				bOut = screenShadowPos.z < 0 || screenShadowPos.x < 0 || screenShadowPos.y < 0 || screenShadowPos.x > Screen.width || screenShadowPos.y > Screen.height;
				_itemShadowRect.gameObject.SetActive(!bOut);

				// Scale falls with depth, and y shrinks faster than x; with height 2 and depth 10,
				// scale is 0.2 and y scale is 0.2 × 0.2 × 1.5 = 0.06.
				float scale = _height / screenShadowPos.z;
				_itemShadowRect.localScale = new Vector3(scale, scale*scale * 1.5f, 1.0f);
			}

			if (vecSet == null)
			{
				return;
			}
			vecSet.Clear();
			// Points are stored relative to the camera and the line is moved to the camera below,
			// so they land on item and shadow; camera (0, 5, -10) and item (0, 1, 0) give (0, -4,
			// 10).
			Vector3 direction = _itemsPos - SylaTec.CameraManager.MainCamera.transform.position;
			vecSet.Add(direction);
			vecSet.Add(direction + (_itemShadowPos - _itemsPos));
			// The line is destroyed and recreated every frame, so it always uses the current
			// _lineTex and positions.
			if (_line != null)
			{
				_line.active = false;
				VectorLine.Destroy(ref _line);
			}
			// Discrete joins points in pairs, so these two points make one segment, 12 wide.
			_line = new VectorLine("Item Shadow Line", vecSet, _lineTex, 12, LineType.Discrete);
			_line.layer = LayerMask.NameToLayer("PPTPage");
			_line.textureScale = 1f;
            _line.material = _lineMt;
            _line.Draw3DbyCamera(_lineCam);
			_line.rectTransform.position = SylaTec.CameraManager.MainCamera.transform.position;
			MeshRenderer mr = _line.rectTransform.GetComponent<MeshRenderer>();
			if(mr != null)
			{
				// A higher sorting order draws this line after renderers with lower orders in the
				// same sorting layer.
				mr.sortingOrder = 100;
			}
		}

		/// <summary>
		/// Only destroys the line; the next DrawLineShadow call creates a new one.
		/// </summary>
		public void RefreshLine()
		{
			if (_line != null)
			{
				VectorLine.Destroy(ref _line);
			}
		}
	}
}
