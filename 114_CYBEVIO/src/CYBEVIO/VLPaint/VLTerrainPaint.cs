/*
 * A pen tool that turns screen positions into a world-space polyline on the terrain layer and
 * passes the growing point list to its canvas after each move. OnPainting raycasts the pointer
 * onto the terrain and ignores hits closer than 0.1 or farther than 100 from the last point. It
 * fills gaps over 0.4 with extra terrain hits, then calls the canvas's SetData with the whole
 * list. VLTerrainPaintForUser keeps one pen, one canvas and the width and colour settings, and
 * applies them each time a stroke begins.
 */
using System.Collections.Generic;
using UnityEngine;
using VLPaint.Common;
using VLPaint3D.Core;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// 画笔
    /// </summary>
    public class VLTerrainPaint : IPaintingTool
    {
        /// <summary>
        /// 画笔信息
        /// </summary>
        VLPaintInfo pInfo;

        /// <summary>
        /// 当前绘制线条
        /// </summary>
        List<Vector3> curLine;

        /// <summary>
        /// 目标画布
        /// </summary>
        ICanvas curCanvas;

		public VLTerrainPaint()
		{
            InitDefault();
		}

        public VLPaintInfo Info
        {
            get { return pInfo; }
            set { pInfo = value; }
        }

        public void OnBeginPainting(ICanvas canvas)
        {
            // A stroke still open is ended first, so the canvas finishes its line before a new one
            // is started.
            if (curLine != null)
            {
                OnEndPainting(canvas);
            }
            curLine = new List<Vector3>();
            curCanvas = canvas;
            curCanvas.BeginPainting(this);
        }

        public void OnEndPainting(ICanvas canvas)
        {
            // curCanvas stays set after this, but a new stroke has to call OnBeginPainting again,
            // because curLine is null.
            curCanvas.EndPainting(this);
            curLine = null;
        }

        /// <summary>
        /// Needs OnBeginPainting first, since curLine and curCanvas are set there.
        /// </summary>
        public void OnPainting(Vector3 mousePosition)
        {
            UpdateCurrentLine(mousePosition);
            curCanvas.SetData(curLine);
        }

        void UpdateCurrentLine(Vector3 mousePosition )
        {
            Ray ray = Camera.main.ScreenPointToRay(mousePosition);
            if (Physics.Raycast(ray, out RaycastHit physicsResult, 1000, SE_PubDef.terrainLayerMask))
            {
                if (curLine.Count < 1)
                {
                    curLine.Add(physicsResult.point);
                    return;
                }
                float dis = Vector3.Distance(physicsResult.point, GetLastPoint());
                // For example, a hit 1.0 from the last point gets two filled points and is then
                // added. A hit 0.05 or 150 away is ignored.
                if (dis > 0.1f && dis < 100)
                {
                    if (dis > 0.4f)
                    {
                        InterPolation(GetLastPoint(), physicsResult.point, dis);
                    }
                    curLine.Add(physicsResult.point);
                }
            }
        }

        void InterPolation(Vector3 star, Vector3 end, float dis)
        {
            // Takes floor(dis / 0.4) samples spaced 0.4 apart along the straight segment and
            // projects each onto the terrain with a ray from the camera. For example, dis 1.0
            // gives samples at 0.4 and 0.8, and samples that miss the terrain are skipped. With
            // dis 0.8, the last sample falls on the end point, which the caller then adds again.
            int lerpNums = (int)(dis / 0.4f);
            for (int i = 1; i <= lerpNums; i++)
            {
                Vector3 curPos = Vector3.Lerp(star, end, i * 0.4f / dis);
                Ray ray = new Ray(Camera.main.transform.position, curPos - Camera.main.transform.position);
                if (Physics.Raycast(ray, out RaycastHit physicsResult, 1000, SE_PubDef.terrainLayerMask))
                {
                    curLine.Add(physicsResult.point);
                }
            }
        }

        public Vector3 GetLastPoint()
        {
            // Throws on an empty list. UpdateCurrentLine calls it only after adding the first
            // point.
            return curLine[curLine.Count - 1];
        }

        public void InitDefault()
        {
            pInfo = new VLPaintInfo();
        }
    }

    /// <summary>
    /// 绘制记录
    /// </summary>
    public class VLTerrainPaintData
    {
        public Operation Operate;
        public VLTerrainLine Line;
    }

    /// <summary>
    /// 用户画笔绘制,顶层类
    /// </summary>
    public class VLTerrainPaintForUser
    {
        VLTerrainCanvas canvas = new VLTerrainCanvas();
        VLTerrainPaint paint = new VLTerrainPaint();
        VLPaintInfo paintInfo = new VLPaintInfo();

        public void SetCurPaintWidth(float width)
        {
            // Divides the given width by 100, so 50 gives a line width of 0.5.
            paintInfo.lineWidth = width/100;
        }

        public void SetCurPaintColor(Color color)
        {
            paintInfo.color = color;
        }

        public void OnBeginPaint()
        {
            // Hands the pen the current settings object before the canvas builds the new line from
            // paint.Info.
            paint.Info = paintInfo;
            paint.OnBeginPainting(canvas);
        }

        public void OnPainting(Vector3 mousePostion)
        {
            paint.OnPainting(mousePostion);
        }

        public void OnEndPaint()
        {
            paint.OnEndPainting(canvas);
        }
    }
}
