/*
 * Keeps terrain line strokes on a list shared with VLTerrainPaintingMgr. It creates one line per
 * stroke from a VLTerrainPaint tool and replaces that line's points while drawing. It marks lines
 * hidden to erase them and reports new-line and erase steps through OnPaintOneStep. The eraser
 * tool finds line objects by name under a ray sphere cast or a sphere overlap and asks its canvas
 * to erase them. Canvas calls go BeginPainting, then SetData any number of times, then
 * EndPainting. GetData and LoadByData convert the lines to and from TerrainPaintings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VLPaint.Common;
using VLPaint3D.Core;

namespace CYBEVIO.VLPaint
{
    #region 画布定义
    /// <summary>
    /// 画布类型
    /// </summary>
    public class VLTerrainCanvas : ICanvas
    {
        /// <summary>
        /// 线条数组
        /// </summary>
        List<VLTerrainLine> lines;

        /// <summary>
        /// 当前线条
        /// </summary>
        VLTerrainLine curLine;

        /// <summary>
        /// Gets NEWLINE when a stroke ends and ERASE when a line is hidden. When no handler is
        /// attached, nothing is recorded.
        /// </summary>
        public Action<VLTerrainPaintData> OnPaintOneStep;

        public VLTerrainCanvas()
        {
            // Holds the list object from the manager, so lines added or removed through any canvas
            // act on that one list.
            lines = VLTerrainPaintingMgr.Instance.TerrainLines;
        }
  
        /// <summary>
        /// 记录操作
        /// </summary>
        /// <param name="line"></param>
        /// <param name="operate"></param>
        void RecordOperate(VLTerrainLine line, Operation operate)
        {
            if(OnPaintOneStep != null && line != null)
            {
                VLTerrainPaintData data = new VLTerrainPaintData();
                data.Operate = operate;
                data.Line = line;
                OnPaintOneStep(data);
            }
        }

        public void BeginPainting(IPaintingTool tool)
        {
            // Only a VLTerrainPaint tool starts a line. Any other tool leaves curLine unchanged.
            if (tool is VLTerrainPaint)
            {
                VLTerrainPaint paint = tool as VLTerrainPaint;
                curLine = new VLTerrainLine(paint.Info);
                lines.Add(curLine);
            }
        }

        public void EndPainting(IPaintingTool tool)
        {
            // Needs a line started by BeginPainting, because curLine is used directly here.
            curLine.UpdateCollider();
            RecordOperate(curLine, Operation.NEWLINE);
        }

        /// <summary>
        /// Expects the Transform of a line's GameObject. Only the first matching line is changed,
        /// and it is hidden rather than removed, so it stays in lines and GetData skips it.
        /// </summary>
        public void Erasure(object data)
        {
            Transform go = data as Transform;
            if (lines != null)
            {
                for (int j = 0; j < lines.Count; j++)
                {
                    if (lines[j].LineGo.transform == go)
                    {
                        lines[j].IsHide = true;
                        RecordOperate(lines[j], Operation.ERASE);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Collects visible lines with at least two points. A hidden line, or a visible one holding
        /// a single point, is left out.
        /// </summary>
        public object GetData()
        {
            TerrainPaintings datas = new TerrainPaintings();
            TerrainLineData data = null;
            for (int i = 0; i < lines.Count; i++)
            {
                if (!lines[i].IsHide)
                {
                    data = lines[i].GetProtoData();
                    if (data.points.Count >= 2)
                    {
                        datas.lines.Add(data);
                    }
                }
            }
            return datas;
        }

        public void SetData(object data)
        {
            // Expects a List<Vector3> and replaces the current line's points with the whole list
            // on every call.
            curLine.UpdateLinePoints((List<Vector3>)data);
        }

        /// <summary>
        /// Appends to the existing lines without clearing them. Call ClearData first to replace
        /// them.
        /// </summary>
        public void LoadByData(object data)
        {
            TerrainPaintings datas = (TerrainPaintings)data;
            for (int i = 0; i < datas.lines.Count; i++)
            {
                VLTerrainLine line = new VLTerrainLine(datas.lines[i]);
                lines.Add(line);
            }
        }

        public void ClearData()
        {
            // Destroys each line's objects, then empties the shared list.
            for (int j = lines.Count - 1; j > -1; j--)
            {
                lines[j].DestroyLine();
            }
            lines.Clear();
        }

        public void DestroyLine(VLTerrainLine line)
        {
            if (line == null) return;
            // Removes the line from the shared list before destroying its objects.
            lines.Remove(line);
            line.DestroyLine();
            line = null;
        }
    }
    #endregion

    #region 橡皮擦
    /// <summary>
    /// 橡皮擦
    /// </summary>
    public class VLTerrainEraser : IPaintingTool
    {
        /// <summary>
        /// 起笔对象查找
        /// </summary>
        private string lineName = "TerrainLine";

        /// <summary>
        /// 当前画布
        /// </summary>
        ICanvas curCanvas;

        /// <summary>
        /// 笔刷大小
        /// </summary>
        private float brushSize = 0.2f;


        public void OnBeginPainting(ICanvas canvas)
        {
            curCanvas = canvas;
        }

        /// <summary>
        /// Erasing after this point fails, because both erase paths call curCanvas.
        /// </summary>
        public void OnEndPainting(ICanvas canvas)
        {
            curCanvas = null;
        }

        public void OnPainting(Vector3 mousePosition)
        {
            OnErease(mousePosition);
        }

        /// <summary>
        /// 橡皮操作，鼠标点到即消除
        /// </summary>
        /// <param name="mousePosition"></param>
        void OnErease(Vector3 mousePosition)
        {
            // The sphere radius is fixed at 0.2 and does not use brushSize. The cast reaches 1000
            // units on the terrain layer, and it stops after the first line hit whose name
            // matches.
            RaycastHit[] hits = Physics.SphereCastAll(Camera.main.ScreenPointToRay(mousePosition), 0.2f,
                1000, SE_PubDef.terrainLayerMask);
            if (hits != null && hits.Length > 0)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    if (hits[i].transform.name.Equals(lineName))
                    {
                        curCanvas.Erasure(hits[i].transform);
                        break;
                    }
                }
            }
        }

        public void OnPaintingSphere(Vector3 hitPos)
        {
            OnEreaseSphere(hitPos);
        }

        void OnEreaseSphere(Vector3 hitPos)
        {
            // Tests a sphere of brushSize around a world point rather than a screen ray. As with
            // the cast, at most one line is erased per call.
            Collider[] hits = Physics.OverlapSphere(hitPos, brushSize, SE_PubDef.terrainLayerMask);
            if (hits != null && hits.Length > 0)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    if (hits[i].transform.name.Equals(lineName))
                    {
                        curCanvas.Erasure(hits[i].transform);
                        break;
                    }
                }
            }
        }

        public float BrushSize
        {
            get { return brushSize; }
            set { brushSize = value; }
        }
    }
    #endregion

    /// <summary>
    /// 用户使用橡皮擦
    /// </summary>
    public class VLTerrainEraserForUser
    {
        /// <summary>
        /// This canvas shares the manager's line list, so this eraser can find lines drawn through
        /// other canvases.
        /// </summary>
        VLTerrainCanvas canvas = new VLTerrainCanvas();
        VLTerrainEraser paint = new VLTerrainEraser();

        public void OnBeginPaint()
        {
            paint.OnBeginPainting(canvas);
        }

        public void OnPainting(Vector3 mousePostion)
        {
            paint.OnPainting(mousePostion);
        }

        public void OnPaintingSphere(Vector3 hitPos , float brushSize = 0.2f)
        {
            // The brush size is reset on every call, so omitting the argument reverts it to 0.2.
            paint.BrushSize = brushSize;
            paint.OnPaintingSphere(hitPos);
        }

        public void OnEndPaint()
        {
            paint.OnEndPainting(canvas);
        }
    }
}
