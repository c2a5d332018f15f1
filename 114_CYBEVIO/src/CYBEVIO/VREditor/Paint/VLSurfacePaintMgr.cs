/*
 * Manages an ordered list of surface line-drawing boards on one canvas, with one current board
 * that receives the drawing tools. Init must run first with a canvas, since new boards are created
 * on _canvas, and it creates the first board. Load only reads a file into _cacheBoardData; a later
 * CreateDrawingBoard call with useCacheBoard applies it to a new board. Save writes only the
 * current board's line data to the given path plus .json. Tool width and color, board color and
 * paint or erase mode all act on the current board, and without one they do nothing or return
 * defaults.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CYBEVIO.VLPaint.Version2;
using VLPaint3D.Core;
using VLPaint3D.VectorLine2D;
using CYBEVIO.VLLogicToolKit.Paint;
using VLPaint.PelmeNo;

namespace CYBEVIO.VREditor.Paint
{
    public class VLSurfacePaintMgr : IVLSingleton<VLSurfacePaintMgr>
    {
        /// <summary>
        /// all draw lines data
        /// </summary>
        List<SurfaceDrawLine> m_boardList = new List<SurfaceDrawLine>();

        /// <summary>
        /// Appended to every path that Save and Load receive.
        /// </summary>
        private string Suffix = ".json";

        /// <summary>
        /// current draw board
        /// </summary>
        SurfaceDrawLine m_curBoard;

        VLTextureDrawingMouseBrushHandler brushHandler;

        public bool IsPainting { get; set; } = false;

        public Vector3 PositionOffset { get; set; }

        private Canvas _canvas;
        /// <summary>
        /// Offset between the tool width and the stored line width: SetToolWidth adds it and
        /// GetToolWidth subtracts it.
        /// </summary>
        private int _deltaWidth = 5;

        /// <summary>
        /// Creates the first board only when none is current, so repeat calls keep the existing
        /// board. A null canvas is logged and leaves state unchanged.
        /// </summary>
        public void Init(Canvas canvas)
        {
            if (!canvas)
            {
                Debug.LogError("VLSurfacePaintMgr.Init failed : canvas is null");
                return;
            }

            _canvas = canvas;

            if (m_curBoard == null)
            {
                CreateDrawingBoard();
            }
        }

        /// <summary>
        /// Destroys every board and clears m_curBoard.
        /// </summary>
        public void ClearAllBoards()
        {
            // Destroys GameObjects, so CreateDrawingBoard or Init must run again before the tools
            // act on anything.
            for (int i = 0; i < m_boardList.Count; i++)
            {
                GameObject.Destroy(m_boardList[i].gameObject);
            }
            m_boardList.Clear();
            m_curBoard = null;
        }

        /// <summary>
        /// Board data from the last successful Load; it is kept after use, so several boards can be
        /// built from it.
        /// </summary>
        SurfaceBoardData _cacheBoardData;

        /// <summary>
        /// The index may equal Count, which appends; for example, with two boards, 2 appends and 3
        /// fails. The previous current board is hidden, and the new board becomes current whether
        /// or not cache data is applied.
        /// </summary>
        public bool CreateDrawingBoard(int index = 0, bool useCacheBoard = false)
        {
            if (index < 0 || index > m_boardList.Count)
            {
                Debug.LogError("CreateDrawingBoard index is invalid" + index);
                return false;
            }

            if (useCacheBoard && _cacheBoardData == null)
            {
                Debug.LogError("CreateDrawingBoard: cacheBoardData is null");
                return false;
            }

            if (m_curBoard != null)
            {
                m_curBoard.Hide();
            }

            m_curBoard = SurfaceDrawLineFactory.Instance.CreateDrawBoard(_canvas);
            m_boardList.Insert(index, m_curBoard);

            if (useCacheBoard)
            {
                m_curBoard.ApplyLineData(_cacheBoardData);
            }
            return true;
        }

        /// <summary>
        /// The index must name an existing board. Selecting the current board again does nothing;
        /// otherwise the old board hides and the chosen one shows.
        /// </summary>
        public void ChangeDrawingBoard(int index = 0)
        {
            if (index < 0 || index > m_boardList.Count - 1)
            {
                Debug.LogError("ChangeDrawingBoard index is invalid" + index);
                return;
            }

            if (m_boardList.IndexOf(m_curBoard) == index)
                return;

            m_curBoard.Hide();
            m_curBoard = m_boardList[index];
            m_curBoard.Show();
        }

        public GameObject GetDrawingBoard(int index = 0)
        {
            if (index < 0 || index > m_boardList.Count - 1)
            {
                Debug.LogError("GetDrawingBoard index is invalid" + index);
                return null;
            }
            return m_boardList[index]?.gameObject;
        }

        private void DeleteBoard()
        {
            m_curBoard.Destroy();
            m_curBoard = null;
        }

        /// <summary>
        /// Example: a width of 3 stores a line width of 8.
        /// </summary>
        public void SetToolWidth(float width)
        {
            if (width <= 0)
            {
                Debug.LogError("Width cannot be less than or equal to 0!");
                return;
            }

            if (m_curBoard != null)
            {
                m_curBoard.SetLineWidth(width + _deltaWidth);
            }
        }

        public void SetToolColor(Color color)
        {
            if (m_curBoard != null)
            {
                m_curBoard._color = color;
            }
        }

        /// <summary>
        /// Reverses the offset and clamps at 0: a stored width of 8 gives 3 and one of 2 gives 0.
        /// Having no current board also gives 0.
        /// </summary>
        public float GetToolWidth()
        {
            float width = 0;
            if (m_curBoard != null)
            {
                width = m_curBoard.GetLineWidth() - _deltaWidth;
            }
            return width < 0 ? 0 : width;
        }

        /// <summary>
        /// Falls back to yellow and logs an error when no board is current.
        /// </summary>
        public Color GetToolColor()
        {
            Color color = Color.yellow;
            if (m_curBoard != null)
            {
                color = m_curBoard._color;
            }
            else
            {
                Debug.LogError("current board is null");
            }

            return color;
        }

        public void SetCurrentBoardColor(Color color)
        {
            if (m_curBoard == null)
                return;
            m_curBoard.SetBackgroundColor(color);
        }

        public Color GetCurrentBoardColor()
        {
            if (m_curBoard == null)
            {
                Debug.LogError("current board is null");
                return Color.yellow;
            }
            return m_curBoard.GetBackgroundColor();
        }

        /// <summary>
        /// Shows the board and enables drawing in PAINT mode. Without a current board nothing
        /// happens, and IsPainting is not set either.
        /// </summary>
        public void StartPaint()
        {
            if (!m_curBoard)
                return;
            m_curBoard.SetPaintMode(SurfaceDrawLine.PaintMode.PAINT);
            m_curBoard.EnableDraw = true;

            IsPainting = true;

            m_curBoard.Show();
        }

        /// <summary>
        /// Also hides the board, unlike OnStopPaint, which only disables drawing.
        /// </summary>
        public void StopPaint()
        {
            if (!m_curBoard)
                return;
            m_curBoard.EnableDraw = false;
            IsPainting = false;

            m_curBoard.Hide();
        }

        public void StartErase()
        {
            if (!m_curBoard)
                return;
            m_curBoard.SetPaintMode(SurfaceDrawLine.PaintMode.ERASER);
            m_curBoard.EnableDraw = true;
        }

        /// <summary>
        /// Returns to PAINT mode but leaves drawing disabled until StartPaint or OnResumePaint.
        /// </summary>
        public void StopErase()
        {
            if (!m_curBoard)
                return;

            m_curBoard.SetPaintMode(SurfaceDrawLine.PaintMode.PAINT);
            m_curBoard.EnableDraw = false;
        }

        public void DestroyAllLines()
        {
            if (m_curBoard != null)
                m_curBoard.ClearAllLines();
        }

        /// <summary>
        /// The line data is serialized with JsonTool and reparsed into LitJson JsonData for RWJson.
        /// Any exception, including one from having no current board, is logged and returns false.
        /// </summary>
        public bool Save(string path)
        {
            string newPath = path + Suffix;
            if (!CheckPath(newPath))
                return false;

            try
            {
                string data = JsonTool.ToJson(m_curBoard.GetLineData());

                return Common.Scripts.RWJson.WriteToFile(JsonMapper.ToObject(data), newPath);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads only into _cacheBoardData, and the JSON root must be an object. No board changes
        /// until CreateDrawingBoard is called with useCacheBoard.
        /// </summary>
        public bool Load(string path)
        {
            string newPath = path + Suffix;
            if (!CheckPath(newPath))
                return false;

            if (!File.Exists(newPath))
            {
                Debug.LogError("文件不存在");
                return false;
            }

            try
            {
                JsonData jsonData = Common.Scripts.RWJson.ReadFromFile(newPath);
                if (jsonData == null || !jsonData.IsObject)
                {
                    Debug.LogError("平面画板数据错误");
                    return false;
                }

                _cacheBoardData = JsonTool.FromJson<SurfaceBoardData>(jsonData.ToJson());
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Creates the target's directory when it is missing, so a true result means the folder
        /// exists. Errors from Path or Directory are logged and return false.
        /// </summary>
        private bool CheckPath(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    Debug.LogError("路径不存在");
                    return false;
                }

                string dir = Path.GetDirectoryName(path);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Stop Drawing mode for others
        /// </summary>
        public void OnStopPaint()
        {
            if (!m_curBoard)
                return;
            m_curBoard.EnableDraw = false;
        }

        /// <summary>
        /// Resume Drawing mode
        /// </summary>
        public void OnResumePaint()
        {
            if (!m_curBoard)
                return;
            m_curBoard.EnableDraw = true;
        }
    }
}
