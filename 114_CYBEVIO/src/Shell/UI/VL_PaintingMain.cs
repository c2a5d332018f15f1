/*
 * Drives the painting panel by switching among terrain, object and surface painting modes and an
 * eraser, and by pushing the current width and color to the matching singleton paint managers. The
 * mode handlers start or stop their manager and set curModle. OnBtnEraser flips curState and
 * re-applies the current mode, so the eraser stays on across mode switches. Pen and eraser keep
 * separate PaintInfo records, and curState decides which one a width change updates. Terrain and
 * graffiti strokes are recorded in an OperateHandler for undo and redo, and Update changes the
 * cursor whenever the pointer moves onto or off the UI.
 */
using Shell.Common;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CYBEVIO.VLPaint;
using CYBEVIO.VREditor.Paint;
using PelmeNo;
using PelmeNo.SimpleUndoRedo;
using VLPaint.PelmeNo;
using VLPaint3D.Core;
using VLPaint3D.MultiLanguage;

namespace Shell.UI
{
    /// <summary>
    /// 绘制管理
    /// </summary>
    public class VL_PaintingMain : MonoBehaviour
    {
        public GameObject panelBrush;
        /// <summary>
        /// Width settings for either the pen or the eraser; toggleIndex is the position in
        /// penWidthTogList of the toggle that selects this width.
        /// </summary>
        [SerializeField]
        class PaintInfo
        {
            public int toggleIndex;
            public float width = 3.0f;
            /// <summary>
            /// Only the pen record's color is ever read or written; the eraser record keeps this
            /// default.
            /// </summary>
            public Color color = Color.yellow;

            public PaintInfo()
            {
               
            }
        }
        public float initWidth = 20;
        public float initEraserWidth = 30;
        public float penWidth = 20;
        public Color initColor = Color.yellow;

        /// <summary>
        /// Pen settings, updated by width and color changes while curState is Paint.
        /// </summary>
        PaintInfo curPaintInfo = new PaintInfo();
        /// <summary>
        /// Eraser settings, updated by width changes while curState is Eraser.
        /// </summary>
        PaintInfo eraserInfo = new PaintInfo();

        /// <summary>
        /// None means every mode toggle is off; the eraser still works in that mode through the
        /// graffiti and terrain managers.
        /// </summary>
        enum PaintingModle
        {
            TerrainPaint = 0,
            ObjectPaint,
            SurfacePaint,
            None,
        }

        enum PaintingState
        {
            Paint = 0,
            Eraser
        }

        /// <summary>
        /// Whether the pointer was over UI at the last check, so UpdateMouseCursor reacts only when
        /// this changes.
        /// </summary>
        private bool lastIsOnUI;

        private PaintingState curState;
        private PaintingModle curModle;
        /// <summary>
        /// Set when a mode toggle is switched off and cleared by Update, which then re-applies the
        /// eraser for the None mode.
        /// </summary>
        private bool _changePaintModeToNone;

        [SerializeField]
        Toggle TerrainToggle;
        [SerializeField]
        Toggle ObjectToggle;
        [SerializeField]
        Toggle SurfaceToggle;

        [SerializeField]
        DlgSetPaintingColor paintColorItem;

        [SerializeField]
        Sprite TextPaintSprite;

        [SerializeField]
        Button btnUndo;
        [SerializeField]
        Button btnRedo;
        [SerializeField]
        Button EraserButton;
        [SerializeField]
        Button btnSelectObjet;
        [SerializeField]
        Button btnDrawingBoard;
        [SerializeField]
        Button btnClearPaint;
        [SerializeField]
        Text txtCurSelectObj;

        Button btnExitPaint;
        Button btnSavePaint;

        /// <summary>
        /// Undo and redo history that RecoradTerrainPaint and RecoradGraffitiOperate fill; created
        /// in Awake, cleared and released in OnDestroy.
        /// </summary>
        OperateHandler operateHandler;

        GameObject eraserCherkMark;

        /// <summary>
        /// Created on first use in StartFindTarget and reused after that.
        /// </summary>
        VLMouseSelectTargetHandler selectTargetHandler;

        public void Awake()
        {
            curPaintInfo.color = initColor;
            curPaintInfo.width = initWidth;
            curPaintInfo.toggleIndex = 0;
            eraserInfo.width = initEraserWidth;
            // The eraser starts on the last width toggle, so penWidthTogList must already be
            // filled in the inspector when Awake runs.
            eraserInfo.toggleIndex = penWidthTogList.Count - 1;

            VLTerrainPaintingMgr.Instance.Init();
            // Each finished terrain stroke is reported back here and stored as an undoable
            // operation.
            VLTerrainPaintingMgr.Instance.OnPaintOneStep = RecoradTerrainPaint;
            VLTerrainPaintingMgr.Instance.SwitchMode(0);

            operateHandler = new OperateHandler();

            VLGraffitiPaintMgr.Instance.OnGraffitiOneStep = RecoradGraffitiOperate;
            // Also called from OnBtnSurfacePaint (through the message listener and at the end of
            // Awake), so every named child below must exist before then.
            VLSurfacePaintMgr.Instance.PositionOffset = new Vector3(0, 0, 7);
            // If no object carries the MainCanvas tag, the surface manager is given a null canvas.
            VLSurfacePaintMgr.Instance.Init(GameObject.FindGameObjectWithTag("MainCanvas")?.GetComponent<Canvas>());
            
            InitUI();
            MessageHelper.AddListener("MSG_CHANGE_SURFACEPAINTPAGE", () =>
            {
                // Unity's overloaded null check is true once this component is destroyed; the
                // listener is never removed, so a message that arrives later returns here.
                if (this == null)
                {
                    return;
                }
                OnBtnSurfacePaint();
            });
            // Starts in surface mode; this relies on SurfaceToggle and panelBrush being set, since
            // this handler reads both without null checks.
            OnBtnSurfacePaint();
        }

        public UnityAction OnClose;

        void InitUI()
        {
            // Hierarchy paths replace any references set in the inspector; a missing child leaves
            // the field null, and most handlers below then skip it or throw.
            paintColorItem = transform.Find("PaingtingTool/SettingColor")?.GetComponent<DlgSetPaintingColor>();

            btnUndo = transform.Find("UndoRedo/UnDo/Button")?.GetComponent<Button>();
            if(btnUndo)
            {
                btnUndo.onClick.AddListener(OnBtnUndo);
            }

            btnRedo = transform.Find("UndoRedo/ReDo/Button")?.GetComponent<Button>();

            SurfaceToggle = transform.Find("PaingtingTool/VL_DlgChangeProps/Content/Scroll View/Viewport/Content/Item")?.GetComponent<Toggle>();

            TerrainToggle = transform.Find("PaingtingTool/VL_DlgChangeProps/Content/Scroll View/Viewport/Content/Trajectory")?.GetComponent<Toggle>();
            ObjectToggle = transform.Find("PaingtingTool/VL_DlgChangeProps/Content/Scroll View/Viewport/Content/Label")?.GetComponent<Toggle>();
            EraserButton = transform.Find("PaingtingTool/VL_DlgChangeProps/Content/Scroll View/Viewport/Content/ToolItem")?.GetComponent<Button>();
            eraserCherkMark = transform.Find("PaingtingTool/VL_DlgChangeProps/Content/Scroll View/Viewport/Content/ToolItem/cherkMark").gameObject;

            btnClearPaint = transform.Find("PaingtingTool/OtherTools/Tools/ClearPaint")?.GetComponent<Button>();
            if(btnClearPaint)
            {
                btnClearPaint.onClick.AddListener(OnBtnClearPaint);
            }
            txtCurSelectObj = transform.Find("PaingtingTool/OtherTools/Tools/SelectObject/CurText/TextContent")?.GetComponent<Text>();

            btnExitPaint = transform.Find("PaingtingButtom/BnExitPaint/Button")?.GetComponent<Button>();
            if (btnExitPaint)
            {
                btnExitPaint.onClick.AddListener(OnExitPainting);
            }

            btnSavePaint = transform.Find("PaingtingButtom/BnSavePaint/Button")?.GetComponent<Button>();
            if (btnSavePaint)
            {
                btnSavePaint.onClick.AddListener(OnSavePainting);
            }
        }
        /// <summary>
        /// Sets the localized text for a key, and does nothing when the Text reference is missing.
        /// </summary>
        void SetMultiLanguage(Text txt, string key)
        {
            if (txt)
            {
                txt.text = MultiLanguageMgr.GetstringByKey(key);
            }
        }
        void InitLanguage()
        {
            SetMultiLanguage(paintText, "Txt_DefaultBrush");
            SetMultiLanguage(surfaceText, "Txt_SurfacePaint");
            SetMultiLanguage(terrainText, "Txt_TerrainPaint");
            SetMultiLanguage(labelText, "Txt_ObjectPaint");
            SetMultiLanguage(eraserText, "Txt_ToolEraser");
        }

        public void Start()
        {
            // Sets the starting mode directly, then sends the initial pen color and width to the
            // managers that are running.
            curModle = PaintingModle.SurfacePaint;
            OnSetPaintColor(curPaintInfo.color);
            OnSetPaintWidth(curPaintInfo.width);
        }

        public void OnDestroy()
        {
            // Tears down in this order: clear history, detach the stroke callbacks so the managers
            // stop calling into this object, then destroy all graffiti labels, terrain lines and
            // surface lines.
            operateHandler.ClearOperate();
            operateHandler = null;

            VLTerrainPaintingMgr.Instance.OnPaintOneStep = null;
            VLGraffitiPaintMgr.Instance.OnGraffitiOneStep = null;

            VLGraffitiPaintMgr.Instance.DestroyAllLabels();
            VLTerrainPaintingMgr.Instance.ClearLine();
            VLSurfacePaintMgr.Instance.DestroyAllLines();
        }
        public void OnEnable()
        {
            // Records the current UI hover state so that enabling the panel does not trigger a
            // cursor change by itself.
            lastIsOnUI = CheckGuiRaycastObjects();
            // Reassigned on every enable so color picks always reach this instance.
            paintColorItem.OnColorChange = OnSetPaintColor;

            bool isRestoreState = false;
            // Leaving the eraser set would make each mode handler below toggle it through its own
            // eraser branch; instead curState is set to Paint, the mode is re-applied, and the
            // eraser is switched back on once at the end.
            if (curState == PaintingState.Eraser)
            {
                curState = PaintingState.Paint;
                isRestoreState = true;
            }

            if (curModle == PaintingModle.ObjectPaint)
            {
                OnBtnObjectPaint();
            }
            else if (curModle == PaintingModle.SurfacePaint)
            {
                OnBtnSurfacePaint();
            }
            else if (curModle == PaintingModle.TerrainPaint)
            {
                OnBtnTerrainPaint();
            }

            if(isRestoreState)
            {
                OnBtnEraser();
            }
        }

        void OnDisable()
        {
        }

        public void OnBtnSelectObject()
        {
            VLGraffitiPaintMgr.Instance.StopErase();
            StartFindTarget();
        }

        void StartFindTarget()
        {
            if (selectTargetHandler == null)
            {
                var node = new VLMouseSelectTargetNode();
                selectTargetHandler = VLMouseSelectTargetHandler.Create(node);
            }
            // SetChooseObject runs once the handler reports a picked object.
            selectTargetHandler.StartFindTarget(SetChooseObject);
        }
        private VLGraffitiPaintObjectInfo m_paintObj;
        /// <summary>
        /// Gives the picked object a VLGraffitiPaintObjectInfo with a new GUID the first time it is
        /// picked, keeps it as the graffiti target and opens a drawing board on it. A null pick is
        /// ignored.
        /// </summary>
        void SetChooseObject(GameObject so)
        {
            if (so != null)
            {
                var l = so.GetComponent<VLGraffitiPaintObjectInfo>();
                if (l == null)
                {
                    l = so.AddComponent<VLGraffitiPaintObjectInfo>();
                    l.GUID = System.Guid.NewGuid().ToString();
                }

                m_paintObj = l;
                OnBtnDrawingBoard();
            }
        }
       

        void StopFindTarget()
        {
            if(selectTargetHandler != null)
            {
                selectTargetHandler.StopFindTarget();
            }
        }

        /// <summary>
        /// Leaves the pen selected if it already is; otherwise OnBtnEraser switches the eraser off.
        /// </summary>
        public void OnBtnSelectPaint()
        {
            if (curState == PaintingState.Paint)
            {
                return;
            }
            OnBtnEraser();
        }

        /// <summary>
        /// Sets curState directly without touching the eraser checkmark or widths, and re-enables
        /// the surface toggle's background graphic.
        /// </summary>
        void InitPaintState()
        {
            curState = PaintingState.Paint;
            SurfaceToggle.targetGraphic.enabled = true;
        }

        /// <summary>
        /// 绘制轨迹
        /// </summary>
        public void OnBtnTerrainPaint()
        {
            // The checkmark graphic mirrors the toggle, and isOn decides whether this call enters
            // or leaves the mode.
            TerrainToggle.graphic.gameObject.SetActive(TerrainToggle.isOn);
            if (TerrainToggle.isOn)
            {
                _changePaintModeToNone = false;
                curModle = PaintingModle.TerrainPaint;
                VLPaintMgr.Instance.CurPaintMode = VLPaintMgr.PaintingMode.TerrainPaint;

                VLTerrainPaintingMgr.Instance.EnableEditor();
                VLTerrainPaintingMgr.Instance.SwitchMode(0);

                if (paintColorItem)
                {
                    paintColorItem.EnableTransparentSet(true);
                }
                // Same toggle step as in OnEnable: setting Paint first makes OnBtnEraser take its
                // "turn on" branch, which applies the terrain eraser.
                if (curState == PaintingState.Eraser)
                {
                    curState = PaintingState.Paint;

                    OnBtnEraser();
                }
            }
            else
            {
                _changePaintModeToNone = true;
                curModle = PaintingModle.None;
                // Switching the toggle off only disables the terrain editor; Update then
                // re-applies an active eraser under None.
                VLTerrainPaintingMgr.Instance.DisableEditor();
            }
        }

        /// <summary>
        /// 绘制对象
        /// </summary>
        public void OnBtnObjectPaint()
        {
            ObjectToggle.graphic.gameObject.SetActive(ObjectToggle.isOn);
            if (ObjectToggle.isOn)
            {
                _changePaintModeToNone = false;
                curModle = PaintingModle.ObjectPaint;
                // The graffiti manager gets the pen's width and color straight away, because
                // OnSetPaintWidth and OnSetPaintColor only reach it while it is painting.
                VLPaintMgr.Instance.CurPaintMode = VLPaintMgr.PaintingMode.ObjectPaint;
                VLGraffitiPaintMgr.Instance.StartPaint();
                VLGraffitiPaintMgr.Instance.SetPaintWidth(curPaintInfo.width);
                VLGraffitiPaintMgr.Instance.SetColor(curPaintInfo.color);
                if (paintColorItem)
                {
                    paintColorItem.EnableTransparentSet(true);
                }

                // Object mode starts by asking the user to pick a target object.
                OnBtnSelectObject();

                if (curState == PaintingState.Eraser)
                {
                    curState = PaintingState.Paint;
                    OnBtnEraser();
                }

            }
            else
            {
                _changePaintModeToNone = true;
                curModle = PaintingModle.None;
                StopFindTarget();
                VLGraffitiPaintMgr.Instance.StopPaint();
            }
        }

        /// <summary>
        /// 绘制墙面
        /// </summary>
        public void OnBtnSurfacePaint()
        {
            SurfaceToggle.graphic.gameObject.SetActive(SurfaceToggle.isOn);
            if (SurfaceToggle.isOn)
            {
                _changePaintModeToNone = false;
                panelBrush.SetActive(true);
                VLPaintMgr.Instance.CurPaintMode = VLPaintMgr.PaintingMode.SurfacePaint;
                curModle = PaintingModle.SurfacePaint;

                // Surface mode hides graffiti labels and sets _hadHideAllLabel, so leaving the
                // mode or exiting painting shows them again exactly once.
                VLGraffitiPaintMgr.Instance.HideAll();
                _hadHideAllLabel = true;

                VLSurfacePaintMgr.Instance.StartPaint();
                VLSurfacePaintMgr.Instance.SetToolWidth(curPaintInfo.width);
                VLSurfacePaintMgr.Instance.SetToolColor(curPaintInfo.color);
                if (paintColorItem)
                {
                    paintColorItem.EnableTransparentSet(true);
                }

                // Re-applies the eraser for surface mode in the same way as the other mode
                // handlers.
                if(curState == PaintingState.Eraser)
                {
                    curState = PaintingState.Paint;
                    OnBtnEraser();
                }
            }
            else
            {
                _changePaintModeToNone = true;
                curModle = PaintingModle.None;
                panelBrush.SetActive(false);
                VLSurfacePaintMgr.Instance.StopPaint();

                if (_hadHideAllLabel)
                {
                    VLGraffitiPaintMgr.Instance.ShowAllFollowButton();
                    _hadHideAllLabel = false;
                }
            }
        }

        /// <summary>
        /// True while graffiti labels are hidden by surface mode and not yet shown again.
        /// </summary>
        bool _hadHideAllLabel;

        /// <summary>
        /// Toggles between pen and eraser. Turning the eraser off restores the pen width and
        /// toggle, re-runs the current mode's handler to restart painting, and stops managers that
        /// belong to other modes. Turning it on shows the checkmark and hands off to OnEraser.
        /// </summary>
        public void OnBtnEraser()
        {
            if (curState == PaintingState.Eraser)
            {
                eraserCherkMark.SetActive(false);
                curState = PaintingState.Paint;
                // curState is already Paint here, so this writes the pen's own values back and
                // selects its width toggle.
                SetPaintWidthAndIndex(curPaintInfo.width, curPaintInfo.toggleIndex);
                if (curModle == PaintingModle.ObjectPaint)
                {
                    OnBtnObjectPaint();
                    VLTerrainPaintingMgr.Instance.DisableEditor();
                }
                else if (curModle == PaintingModle.TerrainPaint)
                {
                    OnBtnTerrainPaint();
                    VLGraffitiPaintMgr.Instance.StopErase();
                }
                else if (curModle == PaintingModle.SurfacePaint)
                {
                    OnBtnSurfacePaint();
                    VLTerrainPaintingMgr.Instance.DisableEditor();
                }
                else if (curModle == PaintingModle.None)
                {
                    VLTerrainPaintingMgr.Instance.DisableEditor();
                    VLGraffitiPaintMgr.Instance.StopErase();
                    VLGraffitiPaintMgr.Instance.StopPaint();
                }
            }
            else
            {
                eraserCherkMark.SetActive(true);
                curState = PaintingState.Eraser;
                OnEraser();
            }
        }

        /// <summary>
        /// Applies the eraser for curModle. curState is already Eraser, so the eraser's width is
        /// restored first. Object, terrain and None modes all combine terrain editor mode 1 with
        /// graffiti erasing, while surface mode erases through the surface manager only.
        /// </summary>
        void OnEraser()
        {
            SetPaintWidthAndIndex(eraserInfo.width, eraserInfo.toggleIndex);
            if (curModle == PaintingModle.ObjectPaint)
            {
                VLTerrainPaintingMgr.Instance.EnableEditor();
                VLTerrainPaintingMgr.Instance.SwitchMode(1);
                StopFindTarget();
                VLGraffitiPaintMgr.Instance.StartErase();
            }
            else if (curModle == PaintingModle.TerrainPaint)
            {
                VLTerrainPaintingMgr.Instance.EnableEditor();
                VLTerrainPaintingMgr.Instance.SwitchMode(1);
                // Terrain and None also switch the global paint mode to ObjectPaint and start the
                // graffiti manager so that labels can be erased.
                VLPaintMgr.Instance.CurPaintMode = VLPaintMgr.PaintingMode.ObjectPaint;

                VLGraffitiPaintMgr.Instance.StartPaint();
                StopFindTarget();
                VLGraffitiPaintMgr.Instance.StartErase();
            }
            else if (curModle == PaintingModle.SurfacePaint)
            {
                VLTerrainPaintingMgr.Instance.DisableEditor();
                VLSurfacePaintMgr.Instance.StartPaint();
                VLSurfacePaintMgr.Instance.StartErase();
            }
            else if(curModle == PaintingModle.None)
            {
                VLTerrainPaintingMgr.Instance.EnableEditor();
                VLTerrainPaintingMgr.Instance.SwitchMode(1);
                VLPaintMgr.Instance.CurPaintMode = VLPaintMgr.PaintingMode.ObjectPaint;

                VLGraffitiPaintMgr.Instance.StartPaint();
                StopFindTarget();
                VLGraffitiPaintMgr.Instance.StartErase();
            }
        }

        /// <summary>
        /// Width toggles, indexed by PaintInfo.toggleIndex; they are shared by pen and eraser.
        /// </summary>
        public List<Toggle> penWidthTogList;

        public Text paintText;
        public Text surfaceText;

        public Text terrainText;

        public Text labelText;

        public Text eraserText;

        public DlgColorPicker _dlgColorPicker;

        /// <summary>
        /// Exits painting, then closes the color picker if one is assigned.
        /// </summary>
        public void CloseWnd()
        {
            OnExitPainting();
            _dlgColorPicker?.OnClose();
        }

        public void OnExitPainting()
        {
            // Errors during shutdown are logged instead of reaching the button click; OnClose runs
            // only when hiding the panel and ExitPainting finish without throwing.
            try
            {
                panelBrush.SetActive(false);
                ExitPainting();
                OnClose?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Runs the same shutdown as exiting, but leaves panelBrush visible and does not raise
        /// OnClose.
        /// </summary>
        public void OnSavePainting()
        {
            ExitPainting();
        }

        public void SaveScene()
        {

        }

        /// <summary>
        /// Resets the cursor and stops every manager's painting and erasing whatever the current
        /// mode is, restores hidden labels once, and drops the chosen graffiti target.
        /// </summary>
        void ExitPainting()
        {
            VL_CursorEventMgr.Instance.SetCursor(VL_CursorType.CURSOR_DEFAULT);
            VLTerrainPaintingMgr.Instance.DisableEditor();

            if (_hadHideAllLabel)
            {
                VLGraffitiPaintMgr.Instance.ShowAllFollowButton();
                _hadHideAllLabel = false;
            }
            VLGraffitiPaintMgr.Instance.StopErase();
            VLGraffitiPaintMgr.Instance.StopPaint();
            VLSurfacePaintMgr.Instance.StopErase();
            VLSurfacePaintMgr.Instance.StopPaint();
            m_paintObj = null;
            if(selectTargetHandler != null)
            {
                VLMouseSelectTargetHandler.Destroy(selectTargetHandler);
            }
          
        }

        public void OnBtnDrawingBoard()
        {
            // Uses the object picked in SetChooseObject; the canvas is found by tag and may be
            // null.
            VLGraffitiPaintMgr.Instance.CreateDrawingBoard(m_paintObj, GameObject.FindGameObjectWithTag("MainCanvas")?.GetComponent<Canvas>());

            InitPaintState();
        }
        public void OnBtnClearPaint()
        {
            VLSurfacePaintMgr.Instance.DestroyAllLines();
        }
        void RecoradGraffitiOperate(VLGraffitiPaintData data)
        {
            // Wraps one graffiti stroke reported by the manager as an undoable operation.
            var opt = new VLOperateGraffiti();
            opt.SetOperateData(data);
            operateHandler.Record(opt);
        }

        void RecoradTerrainPaint(VLTerrainPaintData data)
        {
            var opt = new VLOperateTerrainPaint();
            opt.SetOperateData(data);
            operateHandler.Record(opt);
        }


        public void OnBtnUndo()
        {
            if (operateHandler != null)
            {
                operateHandler.Undo();
            }
        }

        public void OnBtnRedo()
        {
            if (operateHandler != null)
            {
                operateHandler.Redo();
            }
        }

        public void Update()
        {
            UpdateMouseCursor();

            // Runs once after a mode toggle turns off: setting Paint and calling OnBtnEraser
            // re-applies the eraser through OnEraser's None branch.
            if (_changePaintModeToNone &&
                curModle == PaintingModle.None)
            {
                _changePaintModeToNone = false;
                if (curState == PaintingState.Eraser)
                {
                    curState = PaintingState.Paint;
                    OnBtnEraser();
                }
            }
        }

        /// <summary>
        /// Stores the width of each toggle that is on in the record that matches curState and
        /// pushes it to the managers; if several toggles are on, the last one's index is kept.
        /// </summary>
        public void OnPaintWidthChange(float width)
        {

            for (int i = 0; i < penWidthTogList.Count; i++)
            {
                if (penWidthTogList[i].isOn)
                {
                    //判断是画笔宽度还是橡皮宽度 进而进行设置类
                    if (curState == PaintingState.Eraser)
                    {
                        eraserInfo.width = width;
                        eraserInfo.toggleIndex = i;
                    }
                    else
                    {
                        curPaintInfo.width = width;
                        curPaintInfo.toggleIndex = i;
                    }

                    OnSetPaintWidth(width);
                }
            }
        }

        /// <summary>
        /// Writes the width and index into the record for the current curState, turns the matching
        /// toggle on and pushes the width. Callers set curState first so the right record is
        /// updated.
        /// </summary>
        void SetPaintWidthAndIndex(float width, int index)
        {
            if (curState == PaintingState.Eraser)
            {
                eraserInfo.width = width;
                eraserInfo.toggleIndex = index;
            }
            else
            {
                curPaintInfo.width = width;
                curPaintInfo.toggleIndex = index;
            }

            penWidthTogList[index].isOn = true;
            OnSetPaintWidth(width);
        }

       
        /// <summary>
        /// Only the graffiti and surface managers that are painting get the width; the terrain
        /// manager always gets it.
        /// </summary>
        void OnSetPaintWidth(float width)
        {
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

        /// <summary>
        /// Colors go only to the pen record, since the eraser has no color; managers that are not
        /// painting receive it later when their mode starts.
        /// </summary>
        void OnSetPaintColor(Color color)
        {
            curPaintInfo.color = color;
            if (VLGraffitiPaintMgr.Instance.IsPainting)
            {
                VLGraffitiPaintMgr.Instance.SetColor(color);
            }
            if(VLSurfacePaintMgr.Instance.IsPainting)
            {
                VLSurfacePaintMgr.Instance.SetToolColor(color);
            }
            VLTerrainPaintingMgr.Instance.SetCurPaintColor(color);
        }

        void UpdateMouseCursor()
        {
            // Acts only when the hover state changes, so the cursor is not set again on every
            // frame.
            if (lastIsOnUI == CheckGuiRaycastObjects())
            {
                return;
            }
            lastIsOnUI = !lastIsOnUI;
            if (lastIsOnUI)
            {
                VL_CursorEventMgr.Instance.SetCursor(VL_CursorType.CURSOR_DEFAULT);
            }
            else
            {
                // The eraser cursor takes priority over the mode cursors; in None mode the cursor
                // stays as it was.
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
                else if (curModle == PaintingModle.SurfacePaint)
                {
                    VL_CursorEventMgr.Instance.SetCursor(VL_CursorType.CURSOR_BRUSH);
                }
            }
        }

        /// <summary>
        /// 使用射线检测，检测鼠标点击位置是否在UGUI上面
        /// </summary>
        /// <returns></returns>
        bool CheckGuiRaycastObjects()
        {
            return GarraTec.IsPointerOverUI();
        }
        bool _isRuntimeSecected = false;
        bool _isSceneObjOnClickDown;
        /// <summary>
        /// Ignored while this panel's GameObject is inactive. In terrain mode, selecting an object
        /// disables the terrain editor. Deselecting enables it again only if a selection was active
        /// before and _isSceneObjOnClickDown is false.
        /// </summary>
        void OnSelectionChanged(bool isSelected)
        {
            if (!gameObject.activeSelf)
                return;

            if (isSelected == false)
            {
                if (curModle == PaintingModle.TerrainPaint &&
                    !VLTerrainPaintingMgr.Instance.IsEnableEditor &&
                    !_isSceneObjOnClickDown
                    && _isRuntimeSecected)
                {
                    VLTerrainPaintingMgr.Instance.EnableEditor();
                }

                _isRuntimeSecected = false;
            }
            else
            {
                _isRuntimeSecected = true;
                if (curModle == PaintingModle.TerrainPaint &&
                    VLTerrainPaintingMgr.Instance.IsEnableEditor)
                {
                    VLTerrainPaintingMgr.Instance.DisableEditor();
                }
            }
        }

        // 删除标注模型 消息事件
        public void OnDeleteLabelGO()
        {
            // Uses the currently chosen object; nothing happens if none is chosen.
            VLGraffitiPaintObjectInfo gameObject = m_paintObj;
            if (gameObject == null)
            {
                return;
            }

            // Passes the chosen object's info component to the graffiti manager for deletion.
            VLGraffitiPaintMgr.Instance.OnHandlerDeleteGO(gameObject);
        }

        public void OnDeleteLabelGO(string guid)
        {
            // A null or empty GUID is ignored.
            if (string.IsNullOrEmpty(guid))
            {
                return;
            }

            // The named argument selects the manager's GUID-based overload.
            VLGraffitiPaintMgr.Instance.OnHandlerDeleteGO(guid: guid);
        }
    }

}
