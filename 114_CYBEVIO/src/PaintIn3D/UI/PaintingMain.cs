/*
 * Drives the paint panel. Three toggles pick terrain, object or surface painting, a paint/eraser
 * state sits on top of that mode, and each switch is forwarded to the matching manager singleton.
 * Width and color from the two setting panels are stored in curPaintInfo and pushed to whichever
 * managers apply, so a later mode switch can hand over the current brush. Terrain and graffiti
 * steps are reported back through callbacks and recorded into one undo/redo history. Awake wires
 * the UI and managers, OnEnable hooks the setting panels, Start sends the default brush, and
 * OnDestroy unhooks the manager callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CYBEVIO.VLPaint;
using CYBEVIO.VREditor.Paint;
using PelmeNo;
using VLPaint.PelmeNo;
using VLPaint3D.MultiLanguage;
using Shell.UI;

namespace PaintIn3D.UI
{
    public class PaintingMain : MonoBehaviour
    {
        /// <summary>
        /// Paint or erase within the current mode. Erasing disables the eraser button until
        /// painting is chosen again.
        /// </summary>
        enum PaintingState
        {
            Paint,
            Eraser,
        }
        /// <summary>
        /// Picks which manager receives the strokes: terrain, graffiti on objects, or surface
        /// lines.
        /// </summary>
        enum PaintingModle
        {
            TerrainPaint,
            ObjectPaint,
            SurfacePaint
        }
        /// <summary>
        /// Whether the pointer was over UI at the last check; UpdateMouseCursor changes the cursor
        /// only when this flips.
        /// </summary>
        private bool lastIsOnUI;

        private PaintingState curState = PaintingState.Paint;
        private PaintingModle curModle = PaintingModle.TerrainPaint;

        [SerializeField]
        private Toggle TerrainToggle;
        [SerializeField]
        private Toggle ObjectToggle;
        [SerializeField]
        private Toggle SurfaceToggle;
        [SerializeField]
        private DlgSetPaintingWidth paintWidtnItem;
        [SerializeField]
        private DlgSetPaintingColor paintColorItem;
        [SerializeField]
        private Sprite TextPaintSprite;//可视化文字图标

        [SerializeField]
        private Button btnUndo;
        [SerializeField]
        private Button btnRedo;

        [SerializeField]
        private Button btnEraser;
        [SerializeField]
        private Button btnSelectPaint;
        [SerializeField]
        private Button btnDrawingBoard;
        [SerializeField]
        private Button btnClearPaint;

        [SerializeField]
        private Text txtCurSelectObj;

        public GameObject selectObject;

        private Canvas mainCanvas;
        /// <summary>
        /// A single undo/redo history shared by terrain and graffiti steps. OnDestroy sets it to
        /// null, which is why Undo and Redo check it.
        /// </summary>
        PelmeNo.SimpleUndoRedo.OperateHandler operateHandler;

        public UnityEngine.Events.UnityAction OnClose;
        /// <summary>
        /// Brush settings kept here so each mode switch can hand them to the newly started manager;
        /// the defaults are width 2 and yellow.
        /// </summary>
        class PaintInfo
        {
            public float width = 2;
            public Color color = Color.yellow;
        }

        private PaintInfo curPaintInfo = new PaintInfo();
        /// <summary>
        /// The object that drawing boards are created for. It is set through SetChooseObject; until
        /// then the drawing board button does nothing.
        /// </summary>
        private VLGraffitiPaintObjectInfo curSelectObject;

        #region 界面初始化
        protected void Awake()
        {
            InitUI();

            // The terrain manager starts enabled in mode 0, matching the default TerrainPaint mode
            // and Paint state; mode 1 is used for erasing.
            VLTerrainPaintingMgr.Instance.Init();
            // Each finished terrain or graffiti step is passed back here and recorded for undo.
            VLTerrainPaintingMgr.Instance.OnPaintOneStep = RecoradTerrainPaint;
            VLTerrainPaintingMgr.Instance.EnableEditor();
            VLTerrainPaintingMgr.Instance.SwitchMode(0);

            operateHandler = new PelmeNo.SimpleUndoRedo.OperateHandler();
            VLGraffitiPaintMgr.Instance.OnGraffitiOneStep = RecoradGraffitiOperate;

            VLSurfacePaintMgr.Instance.PositionOffset = new Vector3(-1.5f, 0, 7);

            // 报错原因：场景中不存在Canvas节点
            VLSurfacePaintMgr.Instance.Init(GameObject.FindGameObjectWithTag("MainCanvas")?.GetComponent<Canvas>());
        }
        /// <summary>
        /// Looks up every control by child path and overwrites the serialized references. A path
        /// that is missing makes GetComponent throw on the null from Find, so the prefab layout
        /// must match these strings.
        /// </summary>
        private void InitUI()
        {
            TerrainToggle = transform.Find("PaingtingModle/BnTerrainPaint").GetComponent<Toggle>();
            TerrainToggle.onValueChanged.AddListener(OnBtnTerrainPaint);

            ObjectToggle = transform.Find("PaingtingModle/BnObjectPaint").GetComponent<Toggle>();
            ObjectToggle.onValueChanged.AddListener(OnBtnObjectPaint);

			SurfaceToggle = transform.Find("PaingtingModle/BnSurfacePaint").GetComponent<Toggle>();
			SurfaceToggle.onValueChanged.AddListener(OnBtnSurfacePaint);


			paintColorItem = transform.Find("PaingtingTool/SettingColor").GetComponent<DlgSetPaintingColor>();
            paintWidtnItem = transform.Find("PaingtingTool/SettingWidth").GetComponent<DlgSetPaintingWidth>();

            btnUndo = transform.Find("UndoRedo/UnDo/Button").GetComponent<Button>();
            if (btnUndo)
            {
                btnUndo.onClick.AddListener(OnBtnUndo);
            }
            btnRedo = transform.Find("UndoRedo/ReDo/Button").GetComponent<Button>();
            if (btnRedo)
            {
                btnRedo.onClick.AddListener(OnBtnRedo);
            }
            btnEraser = transform.Find("PaingtingTool/OtherTools/Tools/ToolItem").GetComponent<Button>();
            if (btnEraser)
            {
                btnEraser.onClick.AddListener(OnBtnEraser);
            }
            btnSelectPaint = transform.Find("PaingtingTool/VL_DlgChangeProps/Content/Scroll View/Viewport/Content/Item").GetComponent<Button>();
            if (btnSelectPaint)
            {
                btnSelectPaint.onClick.AddListener(OnBtnSelectPaint);
            }
            btnDrawingBoard = transform.Find("PaingtingTool/OtherTools/Tools/DrawingBoard").GetComponent<Button>();
            if (btnDrawingBoard)
            {
                btnDrawingBoard.onClick.AddListener(OnBtnDrawingBoard);
            }
            btnClearPaint = transform.Find("PaingtingTool/OtherTools/Tools/ClearPaint").GetComponent<Button>();
            if (btnClearPaint)
            {
                btnClearPaint.onClick.AddListener(OnBtnClearPaint);
            }
            txtCurSelectObj = transform.Find("PaingtingTool/OtherTools/Tools/CurText/TextContent").GetComponent<Text>();

            // Labels are set once now and again on every language change; OnDestroy removes the
            // handler.
            InitLanguage();
            MultiLanguageMgr.onLanguageChanged += InitLanguage;

        }

        private void InitLanguage()
        {
            MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingModle/BnTerrainPaint/Image/Text", "Txt_TerrainPaint");
            MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingModle/BnObjectPaint/Image/Text", "Txt_ObjectPaint");
			MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingModle/BnSurfacePaint/Image/Text", "Txt_SurfacePaint");

			MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingModle/BnTerrainPaint/Button/Text", "Txt_TerrainPaint");
            MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingModle/BnObjectPaint/Button/Text", "Txt_ObjectPaint");
			MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingModle/BnSurfacePaint/Button/Text", "Txt_SurfacePaint");

			MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingTool/VL_DlgChangeProps/Title", "Txt_ChooseBrush");
			MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingTool/SettingColor/TxOutlineColor", "Txt_OutlineColor");
            MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingTool/SettingWidth/Text", "Txt_SettingWidth");
            
            MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingTool/OtherTools/Title", "Txt_OtherTools");
            MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingTool/OtherTools/Tools/ToolItem/Button/Text", "Txt_ToolEraser");
            MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingTool/OtherTools/Tools/SelectObject/Button/Text", "Txt_ToolSelectObject");
            MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingTool/OtherTools/Tools/DrawingBoard/Button/Text", "Txt_ToolDrawingBoard");
            MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingTool/OtherTools/Tools/CurText", "Txt_CurObject");
            MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingTool/OtherTools/Tools/ClearPaint/Button/Text", "Txt_Clear");


            MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingButtom/BnExitPaint/Text", "Txt_Back");

            MultiLanguageMgr.SetMultiLanguage(transform, "UndoRedo/UnDo/Text", "Txt_UnDo");
            MultiLanguageMgr.SetMultiLanguage(transform, "UndoRedo/ReDo/Text", "Txt_ReDo");

            MultiLanguageMgr.SetMultiLanguage(transform, "PaingtingTool/SettingColor/BtnOutlineColor/Toggle/Label", "Txt_HalfTransparent");

            // The brush item's label is found relative to btnSelectPaint, so InitUI must assign
            // that button before calling InitLanguage.
            Text txt = btnSelectPaint.transform.Find("Text")?.GetComponent<Text>();
            if (txt) txt.text = MultiLanguageMgr.GetstringByKey("Txt_DefaultBrush");
        }

        #endregion
        /// <summary>
        /// Stores the canvas that drawing boards are created on; UIManager calls this right after
        /// instantiating the panel.
        /// </summary>
        internal void SetMainCanvas(Canvas canvas)
        {
            mainCanvas = canvas;
        }
        /// <summary>
        /// Returns a new random GUID as text, used to identify objects picked for graffiti.
        /// </summary>
        string GetGUID()
        {
            Guid newGUID = System.Guid.NewGuid();
            return System.Guid.NewGuid().ToString();
        }
        /// <summary>
        /// Pushes the default width and color to the managers once, after Awake has initialised
        /// them.
        /// </summary>
        protected void Start()
        {
            OnSetPaintColor(curPaintInfo.color);
            OnSetPaintWidth(curPaintInfo.width);
        }
        /// <summary>
        /// The managers outlive this panel. Without detaching, they would keep calling the
        /// recording methods on a destroyed component whose history is null.
        /// </summary>
        protected void OnDestroy()
        {
            operateHandler.ClearOperate();
            operateHandler = null;

            VLTerrainPaintingMgr.Instance.OnPaintOneStep = null;
            VLGraffitiPaintMgr.Instance.OnGraffitiOneStep = null;

            MultiLanguageMgr.onLanguageChanged -= InitLanguage;
        }
        /// <summary>
        /// Each enable resets to Paint and rebinds the width and color callbacks. Assignment
        /// replaces any earlier handler rather than adding another.
        /// </summary>
        protected void OnEnable()
        {
            InitPaintState();
            lastIsOnUI = CheckGuiRaycastObjects();

            paintWidtnItem.OnWidthChange = OnSetPaintWidth;
            paintColorItem.OnColorChange = OnSetPaintColor;
        }
        /// <summary>
        /// Same as SetChooseObject(GameObject), but it uses the selectObject field.
        /// </summary>
        void SetChooseObject()
        {
            if (selectObject != null)
            {
                VLGraffitiPaintObjectInfo info = selectObject.GetComponent<VLGraffitiPaintObjectInfo>();
                if (info == null)
                {
                    info = selectObject.AddComponent<VLGraffitiPaintObjectInfo>();
                    info.GUID = GetGUID();
                }
                curSelectObject = info;
                SetSelectObjName(selectObject.name);
            }
        }

        /// <summary>
        /// Ensures the object has a VLGraffitiPaintObjectInfo. A GUID is generated only when the
        /// component is added, so an object picked twice keeps its id. Null is ignored and the
        /// previous choice stays.
        /// </summary>
        public void SetChooseObject(GameObject go)
        {
            if (go != null)
            {
                VLGraffitiPaintObjectInfo info = go.GetComponent<VLGraffitiPaintObjectInfo>();
                if (info == null)
                {
                    info = go.AddComponent<VLGraffitiPaintObjectInfo>();
                    info.GUID = GetGUID();
                }
                curSelectObject = info;
                SetSelectObjName(go.name);
            }
        }
        void SetSelectObjName(string name)
        {
            txtCurSelectObj.text = name;
        }

        #region 按钮回调
        /// <summary>
        /// Returns to painting in the current mode and does nothing if already painting. Object
        /// mode is handled by the last branch.
        /// </summary>
        void OnBtnSelectPaint()
        {
            if (curState == PaintingState.Paint)
                return;
            curState = PaintingState.Paint;
            btnEraser.interactable = true;
            btnSelectPaint.targetGraphic.enabled = true;
            if (curModle == PaintingModle.TerrainPaint)
            {
                VLTerrainPaintingMgr.Instance.SwitchMode(0);
            }
            else if (curModle == PaintingModle.SurfacePaint)
            {
                VLSurfacePaintMgr.Instance.StartPaint();
            }
            else
            {
                VLGraffitiPaintMgr.Instance.StartPaint();
            }
        }

        /// <summary>
        /// Resets only the state and the two buttons, not the managers; callers start or stop the
        /// managers themselves.
        /// </summary>
        void InitPaintState()
        {
            curState = PaintingState.Paint;
            btnEraser.interactable = true;
            btnSelectPaint.targetGraphic.enabled = true;
        }
        /// <summary>
        /// Runs for both on and off events. Unlike the other two toggle handlers, it sets curModle
        /// and resets the paint state before checking IsOn, so an off event also makes TerrainPaint
        /// current. Only the on branch starts the terrain editor and stops the other two managers.
        /// </summary>
        void OnBtnTerrainPaint(bool IsOn)
        {
            if (IsOn)
            {
                if (curModle == PaintingModle.TerrainPaint)
                    return;
            }

            curModle = PaintingModle.TerrainPaint;
            // The toggle's normal graphic shows while it is off and its checkmark graphic while it
            // is on.
            TerrainToggle.targetGraphic.gameObject.SetActive(!IsOn);
            TerrainToggle.graphic.gameObject.SetActive(IsOn);

            InitPaintState();

            if (IsOn)
            {
                VLGraffitiPaintMgr.Instance.ShowAllFollowButton();
                VLTerrainPaintingMgr.Instance.EnableEditor();
                VLTerrainPaintingMgr.Instance.SwitchMode(0);

                VLGraffitiPaintMgr.Instance.StopPaint();
                VLSurfacePaintMgr.Instance.StopPaint();

                if (paintColorItem)
                {
                    paintColorItem.EnableTransparentSet(true);
                }

                // Terrain mode hides the current-object label and the drawing board and clear
                // buttons.
                txtCurSelectObj.transform.parent.gameObject.SetActive(false);
                btnDrawingBoard.gameObject.SetActive(false);
                btnClearPaint.gameObject.SetActive(false);
            }



        }
        /// <summary>
        /// An on event switches to object painting, starts the graffiti manager and hands it the
        /// stored width and color. An off event only resets the state and swaps the toggle
        /// graphics.
        /// </summary>
        void OnBtnObjectPaint(bool IsOn)
        {
            if (IsOn)
            {
                if (curModle == PaintingModle.ObjectPaint)
                    return;
            }

            InitPaintState();

            if (IsOn)
            {
                curModle = PaintingModle.ObjectPaint;
                VLTerrainPaintingMgr.Instance.DisableEditor();
				VLSurfacePaintMgr.Instance.StopPaint();
				VLGraffitiPaintMgr.Instance.ShowAllFollowButton();
                VLGraffitiPaintMgr.Instance.StartPaint();
                VLGraffitiPaintMgr.Instance.SetPaintWidth(curPaintInfo.width);
                VLGraffitiPaintMgr.Instance.SetColor(curPaintInfo.color);


                if (paintColorItem)
                {
                    paintColorItem.EnableTransparentSet(true);
                }
                txtCurSelectObj.transform.parent.gameObject.SetActive(true);
                btnDrawingBoard.gameObject.SetActive(true);
                btnClearPaint.gameObject.SetActive(false);
            }

            ObjectToggle.targetGraphic.gameObject.SetActive(!IsOn);
            ObjectToggle.graphic.gameObject.SetActive(IsOn);
        }
		/// <summary>
		/// Works like the object handler but for surface lines. Graffiti is also hidden, and the
		/// clear button is shown instead of the drawing board.
		/// </summary>
		void OnBtnSurfacePaint(bool isOn)
		{
			if (isOn)
			{
				if (curModle == PaintingModle.SurfacePaint)
					return;
			}
			InitPaintState();

			if (isOn)
			{
				curModle = PaintingModle.SurfacePaint;
				VLGraffitiPaintMgr.Instance.StopPaint();
				VLGraffitiPaintMgr.Instance.HideAll();
				VLTerrainPaintingMgr.Instance.DisableEditor();
				VLSurfacePaintMgr.Instance.StartPaint();
				VLSurfacePaintMgr.Instance.SetToolWidth(curPaintInfo.width);
				VLSurfacePaintMgr.Instance.SetToolColor(curPaintInfo.color);

				if (paintColorItem)
				{
					paintColorItem.EnableTransparentSet(true);
				}
				txtCurSelectObj.transform.parent.gameObject.SetActive(false);
				btnClearPaint.gameObject.SetActive(true);
				btnDrawingBoard.gameObject.SetActive(false);
			}

			SurfaceToggle.targetGraphic.gameObject.SetActive(!isOn);
			SurfaceToggle.graphic.gameObject.SetActive(isOn);
		}
        /// <summary>
        /// Switches the current mode's manager to erasing; the call is ignored if already erasing.
        /// </summary>
        void OnBtnEraser()
        {
            if (curState == PaintingState.Eraser)
                return;
            curState = PaintingState.Eraser;
            btnEraser.interactable = false;
            btnSelectPaint.targetGraphic.enabled = false;
            if (curModle == PaintingModle.ObjectPaint)
            {
                VLGraffitiPaintMgr.Instance.StartErase();
            }
            else if (curModle == PaintingModle.TerrainPaint)
            {
                VLTerrainPaintingMgr.Instance.SwitchMode(1);
            }
            else if(curModle == PaintingModle.SurfacePaint)
            {
				VLSurfacePaintMgr.Instance.StartErase();
			}
        }

        /// <summary>
        /// Called by UIManager.ClosePaintMainUI. It stops all managers first, then notifies
        /// OnClose, then destroys this panel, which in turn runs OnDestroy.
        /// </summary>
        internal void OnExitPainting()
        {
            ExitPainting();
            if (OnClose != null)
                OnClose();
            Destroy(gameObject);
        }
        void ExitPainting()
        {
            VL_CursorEventMgr.Instance.SetCursor(VL_CursorType.CURSOR_DEFAULT);
            VLTerrainPaintingMgr.Instance.DisableEditor();
            VLGraffitiPaintMgr.Instance.ShowAllFollowButton();
            VLGraffitiPaintMgr.Instance.StopErase();
            VLGraffitiPaintMgr.Instance.StopPaint();
			VLSurfacePaintMgr.Instance.StopErase();
			VLSurfacePaintMgr.Instance.StopPaint();
		}
        /// <summary>
        /// Needs an object picked through SetChooseObject and the canvas from SetMainCanvas;
        /// afterwards the state returns to Paint.
        /// </summary>
        void OnBtnDrawingBoard()
        {
            if (curSelectObject)
            {
                VLGraffitiPaintMgr.Instance.CreateDrawingBoard(curSelectObject, mainCanvas);
                InitPaintState();
            }

        }
        /// <summary>
        /// Removes all surface lines; nothing is recorded into the undo history here.
        /// </summary>
        void OnBtnClearPaint()
        {
            VLSurfacePaintMgr.Instance.DestroyAllLines();
        }
        #region 记录操作
        /// <summary>
        /// Wraps the step data in an operation object and appends it to the shared history, where
        /// Undo and Redo reach it through operateHandler.
        /// </summary>
        void RecoradGraffitiOperate(VLGraffitiPaintData data)
        {
            VLOperateGraffiti op = new VLOperateGraffiti();
            op.SetOperateData(data);
            operateHandler.Record(op);
        }


        void RecoradTerrainPaint(VLTerrainPaintData data)
        {
            VLOperateTerrainPaint op = new VLOperateTerrainPaint();
            op.SetOperateData(data);
            operateHandler.Record(op);
        }
        #endregion
        /// <summary>
        /// The null check covers calls made after OnDestroy has released the history.
        /// </summary>
        void OnBtnUndo()
        {
            if (operateHandler != null)
                operateHandler.Undo();
        }

        void OnBtnRedo()
        {
            if (operateHandler != null)
                operateHandler.Redo();
        }
        #endregion
        protected void Update()
        {
        }

        #region 更新笔参数
        //设置宽度
        void OnSetPaintWidth(float width)
        {
            // Stores the width for later mode switches. Graffiti and surface managers get it only
            // while painting, but the terrain manager always gets it.
            curPaintInfo.width = width;
            if (VLGraffitiPaintMgr.Instance.IsPainting)
            {
                VLGraffitiPaintMgr.Instance.SetPaintWidth(width);
            }
			if (VLSurfacePaintMgr.Instance.IsPainting)
			{
				VLSurfacePaintMgr.Instance.SetToolWidth(width);
			}
			VLTerrainPaintingMgr.Instance.SetCurPaintWidth(width);
        }
        //设置颜色
        void OnSetPaintColor(Color color)
        {
            // Color is handled like width, and an active graffiti or surface manager is also
            // restarted in painting unless the state is Eraser.
            curPaintInfo.color = color;
            if (VLGraffitiPaintMgr.Instance.IsPainting)
            {
                VLGraffitiPaintMgr.Instance.SetColor(color);
                // In the Eraser state this return leaves the whole method, so the surface and
                // terrain managers do not get the new color either.
                if (curState == PaintingState.Eraser)
                    return;
                VLGraffitiPaintMgr.Instance.StartPaint();
            }
            if(VLSurfacePaintMgr.Instance.IsPainting)
            {
                VLSurfacePaintMgr.Instance.SetToolColor(color);
				if (curState == PaintingState.Eraser)
					return;
				VLSurfacePaintMgr.Instance.StartPaint();
			}
			VLTerrainPaintingMgr.Instance.SetCurPaintColor(color);
        }
        #endregion
        #region 是否移入UI

        /// <summary>
        /// Acts only when pointer-over-UI has changed since the last call. Over UI the default
        /// cursor is shown; off UI it shows the eraser cursor or the current mode's paint cursor.
        /// In surface mode the brush cursor is set only while GarraTec.touchCount is below 1.
        /// </summary>
        void UpdateMouseCursor()
        {
            if (lastIsOnUI == CheckGuiRaycastObjects())
            {
                return;
            }

            // Flipping is enough, because the check above has shown the new value differs.
            lastIsOnUI = !lastIsOnUI;
            if (lastIsOnUI)
            {
                VL_CursorEventMgr.Instance.SetCursor(VL_CursorType.CURSOR_DEFAULT);
            }
            else
            {
                if (curState == PaintingState.Eraser)
                {
                    VL_CursorEventMgr.Instance.SetCursor(VL_CursorType.CURSOR_ERASER);
                }
                else if (curModle == PaintingModle.TerrainPaint)
                {
                    VL_CursorEventMgr.Instance.SetCursor(VL_CursorType.CURSOR_PAINT);
                }
                else if (curModle == PaintingModle.ObjectPaint)
                {
                    VL_CursorEventMgr.Instance.SetCursor(VL_CursorType.CURSOR_BRUSH);
                }
                else if (curModle == PaintingModle.SurfacePaint && GarraTec.touchCount<1)
                {
                    VL_CursorEventMgr.Instance.SetCursor(VL_CursorType.CURSOR_BRUSH);
                }
            }
        }

        bool CheckGuiRaycastObjects()
        {
            return GarraTec.IsPointerOverUI();
        }
        #endregion
    }
}
