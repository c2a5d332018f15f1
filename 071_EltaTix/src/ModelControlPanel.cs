/*
 * Shows a 3D model inside a dialog: a shared preview camera renders into a RenderTexture that the
 * panel's RawImage displays, and a draggable, collapsible info panel holds a distance slider,
 * mouse hint texts and a reset button. OnEnter finds or creates the camera by name, looks up child
 * widgets by path, wires listeners and subscribes to the event manager; Init then builds the
 * texture once, adds CameraViewEasyTouch and moves the target onto the camera's layer. Slider
 * moves and resets go out through the ModelInfoEventManager singleton, and distance updates come
 * back through it to move the slider. Panel sizes are read at the end of the first frame, and all
 * drag clamping depends on them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using SylaTec;

namespace EltaTix
{
	[UIResInfo (ResPath = "ThirdPlugins/3DPPTEditor/modelcontrolpanel.ab",
		ResName = "ModelControlPanel.prefab")]
	public class ModelControlPanel : DlgFocusable
	{
		#region private
		Button _resetButton;
		Button _moveButton;
		RawImage _modelContent;
		Slider _objScaleSlider;
		Text _mouse360Text;
		Text _mousePanorama;
		Text _mousePanoramaText;
		Text _resetButtonText;
		RectTransform _current;
		RectTransform _dragarea;
		RectTransform _moveIcon;
		RectTransform _modelInfoPanel;
		Camera _previewCamera;
		Transform _mouseInfoPanel;
		Transform _modelControlPanel;
		RenderTexture _renderTexture;
		Skybox _renderSkybox;

		/// <summary>
		/// Set when a drag begins over the info panel; while it is set, the next OnSwitchClick only
		/// clears it instead of toggling the panel.
		/// </summary>
		bool _isDraging = false;
		/// <summary>
		/// Picks the switch sprite and which drag bounds apply: the open bounds cover the icon plus
		/// the panel, the closed ones only the icon.
		/// </summary>
		bool _isOpenInfoPanel = false;

		/// <summary>
		/// Local rect of the whole panel, used as the area that drags are clamped to.
		/// </summary>
		private Rect _dragSize;
		private Sprite _switchOpenIcon;
		private Sprite _switchCloseIcon;
		private Vector2 _offset;

		//预览相机层
		private int _itemModelLayer;
		/// <summary>
		/// These four sizes are truncated to ints in RestOnStart and stay zero until then, so bound
		/// and reset math before that point uses zero sizes.
		/// </summary>
		private int _switchIconWidth;
		private int _switchIconHeight;
		private int _infoPanelWidth;
		private int _infoPanelHeight;
		/// <summary>
		/// Filled by OnInitScrollDistance; _distanceInitValue is the distance the reset button
		/// returns to.
		/// </summary>
		private float _distanceInitValue;
		private float _distanceMinInitValue;
		private float _distanceMaxInitValue;

		CameraViewEasyTouch _viewEasyTouch;
		#endregion

		//自定义信息面板的初始化
		protected override void OnEnter()
		{
			base.OnEnter ();
			_isDraging = false;
			_modelControlPanel = transform;
			//预览相机摄像头的初始化设置
			if (GameObject.Find ("Preview Camera") == null) 
			{
				GameObject cameraGo = new GameObject ("Preview Camera");
				_previewCamera = cameraGo.AddComponent<Camera> ();
				_previewCamera.transform.AddComponent<Skybox> ();
				_itemModelLayer = LayerMask.NameToLayer ("UI");
				// Clears to the skybox whose material InitSkyMaterial loads.
				_previewCamera.clearFlags = CameraClearFlags.Skybox;
				_previewCamera.gameObject.layer = _itemModelLayer;
				_previewCamera.cullingMask = _itemModelLayer;
				_previewCamera.nearClipPlane = 0.01f;
				_previewCamera.farClipPlane = 2000f;
				// A depth of -1 renders it before cameras with a higher depth.
				_previewCamera.depth = -1;
				// The culling mask needs the layer's bit, not its index; with Unity's built-in UI
				// layer 5 this is 1 << 5 = 32, replacing the value set two lines above.
				_previewCamera.cullingMask = 1 << _itemModelLayer;
				_previewCamera.allowMSAA = false;

			}
			else
			{
				// _itemModelLayer is not set on this path; Init reads it from the camera's layer.
				_previewCamera = GameObject.Find ("Preview Camera").GetComponent<Camera> ();
			}

			_renderSkybox = _previewCamera.GetComponent<Skybox>();
			_modelContent = GetComponent<RawImage> ();
			_dragarea = transform.GetComponent<RectTransform> ();

			// These paths must match the prefab hierarchy; if one is missing, Find returns null
			// and the GetComponent call throws NullReferenceException.
			_modelInfoPanel = transform.Find ("ModelInfoPanel/Panel").GetComponent<RectTransform> ();
			// Drags and resets move _current, the parent that holds both the switch icon and the panel.
			_current = transform.Find ("ModelInfoPanel").GetComponent<RectTransform> ();

			_objScaleSlider = transform.Find ("ModelInfoPanel/Panel/Slider").GetComponent<Slider> ();
			_mouseInfoPanel = transform.Find ("ModelInfoPanel/Panel/MouseInfoPanel").GetComponent<Transform> ();
			_mouse360Text = transform.Find ("ModelInfoPanel/Panel/MouseInfoPanel/360Text").GetComponent<Text> ();
			_mousePanorama = transform.Find ("ModelInfoPanel/Panel/MouseInfoPanel/Panorama").GetComponent<Text> ();
			_mousePanoramaText = transform.Find ("ModelInfoPanel/Panel/MouseInfoPanel/PanoramaText").GetComponent<Text> ();

			_resetButton = transform.Find ("ModelInfoPanel/Panel/Button").GetComponent<Button> ();
			_resetButtonText = transform.Find ("ModelInfoPanel/Panel/Button/Text").GetComponent<Text>();

			_moveIcon = transform.Find ("ModelInfoPanel/SwitchIcon").GetComponent<RectTransform> ();
			_moveButton = transform.Find ("ModelInfoPanel/SwitchIcon").GetComponent<Button> ();

			// The file name gets the resolution suffix, so each screen scale loads its own sprite.
			_switchOpenIcon = RCUtil.LoadAsset<Sprite> ("/ThirdPlugins/3DPPTEditor/modelcontrolpanel.ab", "3d-icon-open" + ScreenResolutionHelper.AddDirExtension + ".png");
			_switchCloseIcon = RCUtil.LoadAsset<Sprite> ("/ThirdPlugins/3DPPTEditor/modelcontrolpanel.ab", "3d-icon-close" + ScreenResolutionHelper.AddDirExtension + ".png");

			if (_resetButton) 
			{
				_resetButton.onClick.AddListener (OnRestClick);
			}

			if (_moveButton) 
			{
				_moveButton.onClick.AddListener (OnSwitchClick);
			}

			if (_objScaleSlider) 
			{
				_objScaleSlider.onValueChanged.AddListener (OnSliderValueChange);
			}

			// Paired with RemoveEventListener in OnExit.
			InitEventListener ();
			InitSkyMaterial ();
			SetLanguage ();
		}

		/// <summary>
		/// Needs OnEnter to have run first, since it uses _modelControlPanel and _previewCamera; it
		/// can be called again for each new target.
		/// </summary>
		public void Init(GameObject targart)
		{
			// Only the first call creates the texture and the touch component; later calls reuse
			// both.
			if (_renderTexture == null) 
			{
				RectTransform rectTransform = _modelControlPanel.transform.GetComponent<RectTransform> ();
				// The size is taken once from the panel rect and truncated, so 640.7 x 360.2 gives
				// 640 x 360. Later Init calls reuse this texture even if the panel has been
				// resized. A depth of 24 gives a depth buffer.
				_renderTexture = new RenderTexture ((int)rectTransform.rect.width, (int)rectTransform.rect.height, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
				_viewEasyTouch = _modelControlPanel.gameObject.AddComponent<CameraViewEasyTouch> ();
				if (_previewCamera) 
				{
					_itemModelLayer = _previewCamera.gameObject.layer;
				}
				SetGoLayers (_modelControlPanel.gameObject, _itemModelLayer);
			}

			if (_previewCamera) 
			{
				_previewCamera.targetTexture = _renderTexture;
				_itemModelLayer = _previewCamera.gameObject.layer;
			}

			ShowView ();

			if (_viewEasyTouch) 
			{
				_viewEasyTouch.Init (_previewCamera.transform, targart.transform);
				_viewEasyTouch.InitMoveRect(this.transform);
			}

			// Moving the target and its active children onto the camera layer puts them inside the
			// camera's culling mask.
			SetGoLayers (targart, _itemModelLayer);
			SetColliderAcvtive (targart.transform, false);
		}

		private void Start()
		{
			StartCoroutine (RestOnStart ());
		}

		/// <summary>
		/// Waiting for the end of the frame lets layout size the rects before they are read;
		/// ResetInfoPanel then opens the panel at its default spot.
		/// </summary>
		IEnumerator RestOnStart()
		{
			yield return new WaitForEndOfFrame ();

			_dragSize = _dragarea.rect;
			_switchIconWidth = (int)_moveIcon.sizeDelta.x;
			_switchIconHeight = (int)_moveIcon.sizeDelta.y;
			_infoPanelWidth = (int)_modelInfoPanel.sizeDelta.x;
			_infoPanelHeight = (int)_modelInfoPanel.sizeDelta.y;

			ResetInfoPanel ();
		}

		#region 多语言
		protected override void SetLanguage()
		{
			if(_mouse360Text)
			{
				_mouse360Text.text = MultiLanguageDef.Ndr_MouseDragRotation;
			}
			if(_mousePanorama)
			{
				_mousePanorama.text = MultiLanguageDef.Ndr_PanoramicPreview;
			}

			if(_mousePanoramaText)
			{
				_mousePanoramaText.text = MultiLanguageDef.Ndr_MiddleScrollZoom;
			}

			if(_resetButtonText)
			{
				_resetButtonText.text = MultiLanguageDef.Ndr_InitLocation;
				// The ellipsis width scales with the screen, e.g. a ratio of 2 gives 176.
				int scaleRatio = ScreenResolutionHelper.ScaleRatio;
				_resetButtonText.SetTextWithEllipsis(88*scaleRatio);
			}
		}
		#endregion


		/// <summary>
		/// Always leaves the panel open with the close icon and the mouse hints shown.
		/// </summary>
		private void ResetInfoPanel()
		{
			_dragSize = _dragarea.rect;
			_isOpenInfoPanel = true;
			_moveButton.image.sprite = _isOpenInfoPanel ? _switchCloseIcon : _switchOpenIcon;
			_modelInfoPanel.gameObject.SetActive (_isOpenInfoPanel);

			ResetPanelPosition ();
			_mouseInfoPanel.gameObject.SetActive (true);
		}

		private void InitSkyMaterial()
		{
			if (_renderSkybox) 
			{
				Material skyBoxMaterial = RCUtil.LoadAsset<Material> ("/ThirdPlugins/3DPPTEditor/modelcontrolpanel.ab", "sky1.mat");
				_renderSkybox.material = skyBoxMaterial;
			}
		}

		#region 自定义事件
		private void InitEventListener()
		{
			ModelInfoEventManager.Instance.OnInitScrollDistanceEventHandler += OnInitScrollDistance;
			ModelInfoEventManager.Instance.OnDistanceChangeEventHandler += OnDistanceChange;
		}

		private void RemoveEventListener()
		{
			ModelInfoEventManager.Instance.OnInitScrollDistanceEventHandler -= OnInitScrollDistance;
			ModelInfoEventManager.Instance.OnDistanceChangeEventHandler -= OnDistanceChange;
		}

		/// <summary>
		/// Slider.value setters also fire onValueChanged, so value changes set by this class are
		/// raised here too.
		/// </summary>
		private void OnSliderValueChange(float value)
		{
			ModelScrollWhellEventArgs e = new ModelScrollWhellEventArgs ();
			e.value = value;
			ModelInfoEventManager.Instance.ScrollWhellWeakEvent.Raise (this, e);
		}

		private void OnDistanceChange(object sender, ModelDistanceChangeEventArgs e)
		{
			if (_objScaleSlider) 
			{
				// Skipping near-equal values stops a distance received here from being raised
				// straight back out through OnSliderValueChange.
				if (!Mathf.Approximately (_objScaleSlider.value, e.distance)) 
				{
					_objScaleSlider.value = e.distance;
				}
			}
		}

		private void OnInitScrollDistance(object sender, ModelInitScrollDistanceEventArgs e)
		{
			_distanceInitValue = e.distance;
			_distanceMinInitValue = e.minDistance;
			_distanceMaxInitValue = e.maxDistance;

			if (_objScaleSlider) 
			{
				// Min and max are set before the value so the value is clamped against the new
				// range, not the old one.
				_objScaleSlider.minValue = _distanceMinInitValue;
				_objScaleSlider.maxValue = _distanceMaxInitValue;
				_objScaleSlider.value = _distanceInitValue;
			}
		}
		#endregion

		#region 重置按钮
		private void OnRestClick()
		{
			_objScaleSlider.value = _distanceInitValue;
			// Setting the value fires onValueChanged only when it changes, so this call makes sure
			// the reset distance is raised even when the slider already holds it.
			OnSliderValueChange (_distanceInitValue);
			ModelInfoEventManager.Instance.RestRotationWeakEvent.Raise (this, EventArgs.Empty);

			ResetPanelPosition ();

			//统计
			PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThreeDPreviewFunction_Init_Location]);
		}

		private void ResetPanelPosition()
		{
			if (_current != null && _dragarea != null && _modelInfoPanel != null) 
			{
				// Example with a 60-wide switch icon and a 300x240 panel: _current goes to (-30 -
				// 22, 480 / 3) = (-52, 160) and the panel to (-150, 120).
				_current.anchoredPosition = new Vector2 (-_switchIconWidth / 2 - 22, _infoPanelHeight * 2 / 3);
				int infoWidth = -_infoPanelWidth / 2;
				int infoHeight = _infoPanelHeight / 2;
				_modelInfoPanel.anchoredPosition = new Vector2 (infoWidth, infoHeight);
			}
		}
		#endregion

		#region 移动按钮
		/// <summary>
		/// Toggles the panel on a click; a click that ends a drag is swallowed by the _isDraging
		/// check instead.
		/// </summary>
		private void OnSwitchClick()
		{
			if (_isDraging) 
			{
				_isDraging = false;
			} 
			else 
			{
				_isOpenInfoPanel = !_isOpenInfoPanel;
				_moveButton.image.sprite = _isOpenInfoPanel ? _switchCloseIcon : _switchOpenIcon;
				_modelInfoPanel.gameObject.SetActive (_isOpenInfoPanel);

				if (_isOpenInfoPanel) 
				{
					ResetOpenBoundPosition ();

					//统计
					PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThreeDPreviewFunction_Show_OperateView]);
				} 
				else 
				{
					//统计
					PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThreeDPreviewFunction_Hide_OperateView]);
				}
			}
		}
		#endregion

		/// <summary>
		/// On reopening, each axis is checked against the drag area limits; if the panel's offset
		/// from the icon would push it past one side, it is mirrored to the other side of the icon
		/// by the same distance.
		/// </summary>
		private void ResetOpenBoundPosition()
		{
			Vector2 currentPosition = _current.anchoredPosition;
			Vector2 spacingPosition = _modelInfoPanel.anchoredPosition;
			Vector2 infoPosition = _moveIcon.anchoredPosition;
			// dire is the panel's offset from the icon, and its sign tells which side the panel
			// sits on.
			Vector2 dire = spacingPosition - infoPosition;

			float spacingPositionX = spacingPosition.x;
			float spacingPositionY = spacingPosition.y;

			if (currentPosition.x - (int)Mathf.Abs(dire.x) - _infoPanelWidth / 2 < _dragSize.xMin - _dragSize.width / 2) 
			{
				spacingPositionX =  infoPosition.x + (int)Mathf.Abs(dire.x);
			}

			if (currentPosition.x + (int)Mathf.Abs(dire.x) + _infoPanelWidth / 2 > _dragSize.xMin + _dragSize.width / 2) 
			{
				spacingPositionX = infoPosition.x - (int)Mathf.Abs(dire.x);
			}

			if (currentPosition.y - (int)Mathf.Abs(dire.y) - _infoPanelHeight / 2 < _dragSize.yMax - _dragSize.height / 2) 
			{
				spacingPositionY = infoPosition.y + (int)Mathf.Abs(dire.y);
			}

			if (currentPosition.y + (int)Mathf.Abs(dire.y) + _infoPanelHeight / 2 > _dragSize.yMax + _dragSize.height / 2) 
			{
				spacingPositionY = infoPosition.y - (int)Mathf.Abs(dire.y);
			}

			_modelInfoPanel.anchoredPosition = new Vector2 (spacingPositionX, spacingPositionY);
		}


		/// <summary>
		/// The render texture is destroyed and the other references are dropped. The camera object stays in the scene, and the next
		/// OnEnter finds it by name.
		/// </summary>
		protected override void OnExit()
		{
			base.OnExit ();

			if (_renderTexture != null) 
			{
				_renderTexture.Release ();
				// Release frees the GPU memory, Destroy the object; nulling it makes the next Init
				// build a fresh texture.
				Destroy (_renderTexture);
				_renderTexture = null;
			}

			if (_viewEasyTouch != null) 
			{
				_viewEasyTouch = null;
			}

			if (_previewCamera != null) 
			{
				_previewCamera = null;
			}

			RemoveEventListener ();
		}

		/// <summary>
		/// Keeps the texture and camera so ShowView can reattach them; only the display and the
		/// touch target are cleared.
		/// </summary>
		public void HideView()
		{
			this.gameObject.SetActive (false);

			if (_modelContent != null) 
			{
				_modelContent.texture = null;
			}

			if (_viewEasyTouch) 
			{
				_viewEasyTouch.SetTarget (null);
			}
		}

		public void OnDestroyView()
		{
			// HideView runs first because OnExit drops _viewEasyTouch, which HideView needs to
			// clear the target.
			HideView ();
			OnExit ();
		}

		public void ShowView()
		{
			this.gameObject.SetActive (true);

			if (_modelContent != null) 
			{
				_modelContent.texture = _renderTexture;
				// The camera is rebound here only when the RawImage exists, and _previewCamera
				// must still be set.
				_previewCamera.targetTexture = _renderTexture;
			}
		}

		#region 拖拽事件
		/// <summary>
		/// 打开的时候移动信息面板的位置
		/// </summary>
		/// <param name="eventData">Event data.</param>
		private void OnOpenDraging(PointerEventData eventData)
		{
			Vector2 vec2;
			// The null camera fits a screen space overlay canvas; the screen point becomes a point
			// in the panel's local space.
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle (_dragarea, eventData.position, null, out vec2)) 
			{
				Vector2 currentPos = vec2 + _offset;

				Vector2 spacingPosition = _modelInfoPanel.anchoredPosition;
				Vector2 infoPosition = _moveIcon.anchoredPosition;
				Vector2 dire = spacingPosition - infoPosition;

				OpenBoundPosition (dire, ref currentPos);
				_current.anchoredPosition = currentPos;
			}
		}

		/// <summary>
		/// The side the panel lies on gets |dire| plus half the panel as its margin and the other
		/// side half the icon; for dire (-150, 40), panel 300x240 and icon 60x60 this gives left
		/// 300, right 30, bottom 30, top 160.
		/// </summary>
		private void OpenBoundPosition(Vector2 dire, ref Vector2 currentPosition)
		{
			int width = dire.x < 0 ? (int)Mathf.Abs(dire.x) + _infoPanelWidth / 2 : _switchIconWidth/2;
			int width1 = dire.x < 0 ? _switchIconWidth/2 : (int)Mathf.Abs(dire.x) + _infoPanelWidth / 2;
			int height = dire.y < 0 ? (int)Mathf.Abs(dire.y) + _infoPanelHeight / 2 : _switchIconHeight/2;
			int height1 = dire.y < 0 ? _switchIconHeight/2 : (int)Mathf.Abs(dire.y) + _infoPanelHeight / 2;

			CalculateBounds (width, width1, height, height1, ref currentPosition);
		}

		/// <summary>
		/// Clamps currentPosition so each margin stays inside the drag area; the right and top
		/// checks run last, so they win when the area is too small for both sides.
		/// </summary>
		private void CalculateBounds(int width, int width1, int height, int height1, ref Vector2 currentPosition)
		{
			if (currentPosition.x - width <= _dragSize.xMin - _dragSize.width / 2) 
			{
				currentPosition.x = _dragSize.xMin - _dragSize.width / 2 + width;
			}

			if (currentPosition.x + width1 >= _dragSize.xMin + _dragSize.width / 2) 
			{
				currentPosition.x = _dragSize.xMin + _dragSize.width / 2 - width1;
			}

			if (currentPosition.y - height <= _dragSize.yMax - _dragSize.height / 2) 
			{
				currentPosition.y = _dragSize.yMax - _dragSize.height / 2 + height;
			}

			if (currentPosition.y + height1 >= _dragSize.yMax + _dragSize.height / 2) 
			{
				currentPosition.y = _dragSize.yMax + _dragSize.height / 2 - height1;
			}
		}

		/// <summary>
		/// 关闭的时候移动信息面板的位置
		/// </summary>
		/// <param name="eventData">Event data.</param>
		private void OnCloseDraging(PointerEventData eventData)
		{
			Vector2 vec2;
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle (_dragarea, eventData.position, null, out vec2)) 
			{
				Vector2 currentPos = vec2 + _offset;

				// Closed, only the icon is visible, so all four margins are half the icon.
				int width = _switchIconWidth / 2;
				int height = _switchIconHeight / 2;

				CalculateBounds (width, width, height, height, ref currentPos);
				_current.anchoredPosition = currentPos;
			}
		}

		#region IDragHandler implementation

		public void OnDrag(PointerEventData eventData)
		{
			if (eventData.delta == Vector2.zero) 
			{
				return;
			}

			// pointerEnter is the object under the pointer now, so the panel moves only while the
			// pointer is over the info panel or its children.
			if ((eventData.pointerEnter.transform == _modelInfoPanel.transform) 
				|| eventData.pointerEnter.transform.IsChildOf(_modelInfoPanel.transform)) 
			{
				//判断是否打开
				if (_isOpenInfoPanel) 
				{
					OnOpenDraging (eventData);
				} 
				else 
				{
					//关闭
					OnCloseDraging(eventData);
				}
			}
		}

		#endregion

		#region IBeginDragHandler implementation

		public void OnBeginDrag(PointerEventData eventData)
		{
			// The zero delta check and the same hit test are repeated at the start and end of a
			// drag, so _isDraging only changes for drags over the panel.
			if (eventData.delta == Vector2.zero) 
			{
				return;
			}

			if ((eventData.pointerEnter.transform == _modelInfoPanel.transform) 
				|| eventData.pointerEnter.transform.IsChildOf(_modelInfoPanel.transform)) 
			{
				_isDraging = true;
			}
		}

		#endregion

		#region IEndDragHandler implementation

		public void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.delta == Vector2.zero) 
			{
				return;
			}

			if ((eventData.pointerEnter.transform == _modelInfoPanel.transform) 
				|| eventData.pointerEnter.transform.IsChildOf(_modelInfoPanel.transform)) 
			{
				_isDraging = false;
			}
		}

		#endregion

		#endregion        

		/// <summary>
		/// 是否使用碰撞体组件
		/// </summary>
		/// <param name="target">Target.</param>
		/// <param name="active">If set to <c>true</c> active.</param>
		private void SetColliderAcvtive(Transform target, bool active)
		{
			// GetComponentsInChildren without includeInactive skips inactive children, so their
			// colliders keep their state.
			Collider[] colliders = target.GetComponentsInChildren<Collider>();
			foreach (Collider collider in colliders) 
			{
				collider.enabled = active;
			}
		}

		/// <summary>
		/// Exceptions such as a null go are logged, not thrown, so Init carries on.
		/// </summary>
		private void SetGoLayers(GameObject go, int layer)
		{
			try 
			{
				Transform[] transforms = go.GetComponentsInChildren<Transform>();
				for (int i = 0; i < transforms.Length; i++) 
				{
					transforms [i].gameObject.layer = layer;
				}
			} 
			catch (System.Exception ex) 
			{
				Debug.LogError (ex.ToString ());
			}
		}
	}

	/// <summary>
	/// 面板拖拽的事件管理
	/// </summary>
	public class ModelInfoEventManager
	{
		public ModelInfoEventManager()
		{
		}

		private static ModelInfoEventManager instance = null;
		private static object locker = new object ();

		/// <summary>
		/// Double-checked locking creates a single shared instance on first use; the constructor is
		/// public, so other instances can still be made.
		/// </summary>
		public static ModelInfoEventManager Instance 
		{
			get 
			{
				if (instance == null) 
				{
					lock (locker) 
					{
						if (instance == null) 
						{
							instance = new ModelInfoEventManager ();
						}
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// The WeakEvent fields are public so senders call Raise on them directly, while the
		/// matching events add and remove handlers through them.
		/// </summary>
		public ND3DPPTCommon.WeakEvent<EventHandler<ModelInitScrollDistanceEventArgs>> InitScrollDistanceWeakEvent = new ND3DPPTCommon.WeakEvent<EventHandler<ModelInitScrollDistanceEventArgs>>();
		public event EventHandler<ModelInitScrollDistanceEventArgs> OnInitScrollDistanceEventHandler
		{ 
			add{ InitScrollDistanceWeakEvent.Add(value);} 
			remove{ InitScrollDistanceWeakEvent.Remove(value);} 
		}

		public ND3DPPTCommon.WeakEvent<EventHandler<ModelDistanceChangeEventArgs>> DistanceChangeWeakEvent = new ND3DPPTCommon.WeakEvent<EventHandler<ModelDistanceChangeEventArgs>>();
		public event EventHandler<ModelDistanceChangeEventArgs> OnDistanceChangeEventHandler
		{ 
			add{ DistanceChangeWeakEvent.Add(value);} 
			remove{ DistanceChangeWeakEvent.Remove(value);} 
		}

		public ND3DPPTCommon.WeakEvent<EventHandler<ModelScrollWhellEventArgs>> ScrollWhellWeakEvent = new ND3DPPTCommon.WeakEvent<EventHandler<ModelScrollWhellEventArgs>>();
		public event EventHandler<ModelScrollWhellEventArgs> OnScrollWhellEventHandler
		{ 
			add{ ScrollWhellWeakEvent.Add(value);} 
			remove{ ScrollWhellWeakEvent.Remove(value);} 
		}

		public ND3DPPTCommon.WeakEvent<EventHandler<EventArgs>> RestRotationWeakEvent = new ND3DPPTCommon.WeakEvent<EventHandler<EventArgs>>();
		public event EventHandler<EventArgs> OnRestRotationEventHandler
		{ 
			add{ RestRotationWeakEvent.Add(value);} 
			remove{ RestRotationWeakEvent.Remove(value);} 
		}
	}

	#region 自定义参数
	/// <summary>
	/// Carries the slider value raised on ScrollWhellWeakEvent.
	/// </summary>
	public class ModelScrollWhellEventArgs : EventArgs
	{
		public float value
		{ 
			get; 
			set; 
		}
	}

	/// <summary>
	/// Carries a distance that OnDistanceChange copies into the slider.
	/// </summary>
	public class ModelDistanceChangeEventArgs : EventArgs
	{
		public float distance
		{ 
			get; 
			set; 
		}
	}

	/// <summary>
	/// 设置相机初始值
	/// </summary>
	public class ModelInitScrollDistanceEventArgs : EventArgs
	{
		/// <summary>
		/// distance becomes the slider value and reset target; minDistance and maxDistance become
		/// the slider range.
		/// </summary>
		public float distance
		{ 
			get; 
			set; 
		}

		public float minDistance
		{ 
			get; 
			set; 
		}

		public float maxDistance
		{ 
			get; 
			set; 
		}
	}
	#endregion
}
