/*
 * Drives freehand painting from mouse or touch input, once per frame through Update, while editing
 * is enabled. The mouse path uses one tool and the main canvas held in curCanvas. Button down
 * creates a fresh paint or eraser tool and begins a stroke, held movement feeds it new positions,
 * and button up ends it. The touch path keeps a canvas and a tool per finger id in dictionaries:
 * they are created on Began, looked up on Moved and removed on Ended, and curCanvas is restored to
 * the main canvas after the loop. Width and colour go into one brush info object that paint tools
 * receive at stroke start.
 */
using System.IO;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic; 
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VLPaint.PelmeNo;

namespace CYBEVIO.VLPaint
{
    public class VLTerrainPainting
    {
        /// <summary>
        /// 是否允许画线
        /// </summary>
        private bool _EnableEditor;
        /// <summary>
        /// The flag changes only through EnableEditor, one frame late, and DisableEditor.
        /// </summary>
        public bool IsEnableEditor { get { return _EnableEditor; } }

        /// <summary>
        /// True between BeginPainting and EndPainting on the mouse path. Update feeds drag
        /// positions only while it is set, and EndPainting does nothing when it is false.
        /// </summary>
        private bool IsLineState;

        /// <summary>
        /// Last mouse position sent to the tool; a held button over an unchanged position sends
        /// nothing, and button up resets it to zero.
        /// </summary>
        private Vector3 _oldPos;

        //当前工具
        private IPaintingTool curTool;

        //画笔 
        private IPaintingTool paint;

        //橡皮擦
        private IPaintingTool eraser;

        //画笔模式,画笔=0,橡皮擦=1

        public enum PaintingType
        {
            /// <summary>
            /// Paint is 0, so a new instance starts in paint mode until SwitchMode is called.
            /// </summary>
            Paint=0,
            Eraser
        }
        private PaintingType paintType;

        //当前笔刷信息
        VLPaintInfo CurPaintInfo;

        /// <summary>
        /// The callback lives on the main canvas, which curCanvas holds outside the touch loop; each
        /// finger's canvas passes its steps on to it, so mouse and touch strokes both notify.
        /// </summary>
        public System.Action<VLTerrainPaintData> OnPaintOneStep { get => ((VLTerrainCanvas)curCanvas).OnPaintOneStep ; set => ((VLTerrainCanvas)curCanvas).OnPaintOneStep = value; }

        Dictionary<int, Vector3> dicOldPos = new Dictionary<int, Vector3>();

        /// <summary>
        /// Per-finger tools are keyed by Touch.fingerId, and an entry lives from Began to Ended.
        /// Paint and eraser tools sit in separate maps, and Moved and Ended look up the map for the
        /// current paintType. A mode switch during a touch therefore finds no tool for that finger,
        /// and its events are skipped with a log.
        /// </summary>
        Dictionary<int,IPaintingTool> dicPaint = new Dictionary<int, IPaintingTool>();
        Dictionary<int, IPaintingTool> dicEraser = new Dictionary<int, IPaintingTool>();

        /// <summary>
        /// This canvas serves mouse strokes, saving, loading and clearing; each finger paints on a
        /// canvas of its own, and curCanvas is set back to this one after the touches.
        /// </summary>
        ICanvas curCanvas=new VLTerrainCanvas();
        /// <summary>
        /// Canvas per finger, created on that finger's Began and removed on its Ended.
        /// </summary>
        Dictionary<int, ICanvas> dicCanvas = new Dictionary<int, ICanvas>();

        /// <summary>
        /// Must run before Update and the width and colour setters. It creates the paint and eraser
        /// tools and the shared brush info that those setters write into.
        /// </summary>
        public void Init()
        {
            curTool = paint = new VLTerrainPaint();
            eraser = new VLTerrainEraser();
            CurPaintInfo = new VLPaintInfo();
        }
        /// <summary>
        /// The next mouse button down replaces curTool with a new tool chosen by paintType, so a
        /// tool set here lasts only until then.
        /// </summary>
        public void SetCurTool(IPaintingTool tool)
        {
            curTool = tool;
        }

        /// <summary>
        /// 设置当前画笔统一宽度
        /// </summary>
        /// <param name="width">0-100(eg:width=5 -->5%)</param>
        public void SetCurPaintWidth(float width)
        {
            // Percent becomes a fraction: width 5 gives lineWidth 0.05. No upper bound is applied,
            // so 150 gives 1.5.
            CurPaintInfo.lineWidth = width / 100;
        }
        /// <summary>
        /// 设置当前画笔统一颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetCurPaintColor(Color color)
        {
            CurPaintInfo.color = color;
        }

        public void SwitchMode(int type)
        {
            // Only 0 and 1 map to modes; SwitchMode(2) logs an error and keeps the current mode.
            if (type == 1||type==0)
            {
                paintType = (PaintingType)type;
            }
            else
            {
                Debug.LogError("请传入0代表画笔模式，1代表橡皮擦模式，不要传入其他数字。"); 
            }
        }

        public void Update()
        {
            if(!_EnableEditor)
                return;

            // The mouse path runs only on frames with no touches; any touch sends the frame to the
            // per-finger loop instead.
            if (GarraTec.touchCount < 1)
            {
                if (GarraTec.GetMouseButtonDown(0))
                {
                    // A press over UI starts no stroke, so IsLineState stays false and the drag
                    // and release branches do nothing for it.
                    if (GarraTec.IsPointerOverUI() ) return;

                    if (paintType == PaintingType.Paint)
                    {
                        // Each mouse stroke gets a fresh tool instance for the current mode;
                        // BeginPainting then hands a paint tool the brush info.
                        curTool = new VLTerrainPaint();
                    }
                    else if (paintType == PaintingType.Eraser)
                    {
                        curTool = new VLTerrainEraser();
                    }

                    BeginPainting();
                }
                else if (GarraTec.GetMouseButtonUp(0))
                {
                    _oldPos = Vector3.zero;
                    EndPainting();
                }
               
                else if (IsLineState && GarraTec.GetMouseButton(0))
                {
                    var curpos = GarraTec.mousePosition;
                    // Skips frames where the mouse did not move, so each distinct position reaches
                    // the tool once.
                    if (curpos == _oldPos) return;
                    _oldPos = GarraTec.mousePosition;

                    UpdatePating(_oldPos);
                }
                
            
            }//一个点触摸
            else if(GarraTec.touchCount >= 1)//>=2表示多点触控
            {
                Touch[] touchArr = GarraTec.touches;
                // The loop reuses curCanvas as the out variable of every TryGetValue, so the main
                // canvas is kept here and restored after the loop. The finger canvases also
                // forward their steps to it.
                ICanvas mainCanvas = curCanvas;
                //多点触控
                for (int i = 0; i < GarraTec.touchCount; i++)
                {
                    Touch curTouch = touchArr[i];
                    int fingerId = curTouch.fingerId;
                    
                    Vector2 touchPos = GarraTec.GetTouchPosition(i);
                    Vector3 curPos = new Vector3(touchPos.x,touchPos.y,0);
                    switch (curTouch.phase)
                    {
                        case TouchPhase.Began:
                                // A touch that begins over UI stores no canvas or tool. Its later
                                // Moved and Ended events find nothing and are skipped.
                                if (GarraTec.isPointerOverUIByVec3(curPos)) continue;
                                //1.创建新画布                               
                                if (!dicCanvas.TryGetValue(fingerId, out curCanvas))
                                {
                                    curCanvas = new VLTerrainCanvas { OnPaintOneStep = d => ((VLTerrainCanvas)mainCanvas).OnPaintOneStep?.Invoke(d) };
                                    dicCanvas.Add(fingerId, curCanvas);
                                }
                                if (paintType == PaintingType.Paint)
                                {
                                    if (!dicPaint.TryGetValue(fingerId, out curTool))
                                    {
                                        curTool = new VLTerrainPaint();
                                        dicPaint.Add(fingerId, curTool);
                                    }
                                    ((VLTerrainPaint)curTool).Info = CurPaintInfo;

                                    curTool.OnBeginPainting(curCanvas);
                                }
                                else if (paintType == PaintingType.Eraser)
                                {
                                    if (!dicEraser.TryGetValue(fingerId, out curTool))
                                    {
                                        curTool = new VLTerrainEraser();
                                        dicEraser.Add(fingerId, curTool);
                                    }
                                    
                                    curTool.OnBeginPainting(curCanvas);
                                }
                               
                          
                            break;
                        case TouchPhase.Moved:
                            {
                                // A move over UI sends no point, but the finger's stroke stays
                                // open.
                                if (GarraTec.isPointerOverUIByVec3(curPos)) continue;
                                if (!dicCanvas.TryGetValue(fingerId, out curCanvas))
                                {
                                    Debug.Log("TouchPhase.Ended can't find the dicCanvas in dicCanvas :" + fingerId);
                                    continue;
                                }
                                if (paintType == PaintingType.Paint)
                                {
                                    if (!dicPaint.TryGetValue(fingerId, out curTool)) {
                                        Debug.Log("can't find the fingerId in dicPaint");
                                        continue; }

                                }
                                else if (paintType == PaintingType.Eraser)
                                {
                                    if (!dicEraser.TryGetValue(fingerId, out curTool)) {
                                        Debug.Log("can't find the fingerId in dicEraser");
                                        continue; }
                                }
                                // Unlike the mouse path, repeated positions are not filtered out
                                // here.
                                curTool.OnPainting(curPos); 
                            }//TouchPhase.Moved
                            break;
                        case TouchPhase.Ended:
                           
                            if (!dicCanvas.TryGetValue(fingerId, out curCanvas))
                            {
                                Debug.Log("TouchPhase.Ended can't find the dicCanvas in dicCanvas :" + fingerId);
                                continue;
                            }

                            if (paintType == PaintingType.Paint)
                            {
                                if (!dicPaint.TryGetValue(fingerId, out curTool))
                                {
                                    Debug.Log("TouchPhase.Ended can't find the fingerId in dicPaint");
                                    continue;
                                }
                                curTool.OnEndPainting(curCanvas);
                                // Removing the tool here and the canvas below lets the same finger
                                // id start fresh on its next Began.
                                dicPaint.Remove(fingerId);
                                curTool = null;
                            }
                            else if (paintType == PaintingType.Eraser)
                            {
                                if (!dicEraser.TryGetValue(fingerId, out curTool))
                                {
                                    Debug.Log("TouchPhase.Ended can't find the fingerId in dicEraser");
                                    continue;
                                }
                                curTool.OnEndPainting(curCanvas);
                                dicEraser.Remove(fingerId);
                                curTool = null;
                            }

                            dicCanvas.Remove(fingerId);
                            break;
                        // Only Ended closes a finger's stroke; Stationary, Canceled and any other
                        // phase land here and do nothing.
                        default:
                            break;
                    }

                }//for
                // From here on, saving, loading, clearing and the callback property act on the
                // main canvas again.
                curCanvas = mainCanvas;
            }//触摸数量>=两点
        }
        private bool IsPointerOverUI()
        {
            // Raycasts every raycaster of the current EventSystem at the mouse position; any hit
            // counts as over UI.
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = new Vector2(GarraTec.mousePosition.x, GarraTec.mousePosition.y);
            List<RaycastResult> list = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, list);
            return list.Count > 0;
        }

        /// <summary>
        /// 设置某一个安装点为开始节点绘线
        /// </summary>
        public void BeginPainting()
        {
            // Only paint tools take the brush info; an eraser begins with just the canvas.
            if (curTool is VLTerrainPaint)
            {
                ((VLTerrainPaint)curTool).Info = CurPaintInfo;
            }
            curTool.OnBeginPainting(curCanvas);

            IsLineState = true;
        }
        public void EndPainting()
        {
            // Makes EndPainting safe on a button up whose press started no stroke, for example one
            // over UI.
            if (!IsLineState)
            {
                return;
            }
            IsLineState = false;

            curTool.OnEndPainting(curCanvas);
        }
        public void UpdatePating(Vector3 mousePosition)
        {
            
            curTool.OnPainting(mousePosition); 
        }
        public void EnableEditor()
        {
            // DelayEnable yields one frame before setting the flag, so Update starts handling
            // input from the next frame.
            VLCoroutineManager.StartCoroutine(DelayEnable());
        }
        IEnumerator DelayEnable()
        {
            yield return null;
            _EnableEditor = true;
        }
        public void DisableEditor()
        {
            // Clearing IsLineState stops drag updates; the open stroke's tool is not sent
            // OnEndPainting here.
            _EnableEditor = false;
            IsLineState = false;
        }

        /// <summary>
        /// 获取绘画时产生的数据
        /// </summary>
        /// <returns></returns>
        public Stream GetPaintingData()
        {
            // Serializes the main canvas's data, cast to TerrainPaintings, into a stream through
            // VLPaintDataTool.
            return VLPaintDataTool.DataToStream<TerrainPaintings>((TerrainPaintings)curCanvas.GetData()); 
        }

        public void LoadPainting(Stream data)
        {
            // Deserializes TerrainPaintings and hands them to the main canvas; the stream is left
            // open for the caller to close.
            var mydata = VLPaintDataTool.StreamToData<TerrainPaintings>(data); 
            ((VLTerrainCanvas)curCanvas).LoadByData(mydata);
        }

        public void ClearLine()
        {
            // Clears only the main canvas.
            curCanvas.ClearData();
        }

    }
}
