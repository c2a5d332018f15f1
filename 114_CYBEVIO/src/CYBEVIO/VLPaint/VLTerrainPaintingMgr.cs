/*
 * Unity component that gives the rest of the app a lazily created singleton over one
 * VLTerrainPainting. It forwards Unity's per-frame Update and relays mode, width, colour and
 * editor switches to that object. Init must run before painting works, and a callback set before
 * Init is parked in a field and handed over during Init. Saving and loading use a file named by
 * the given path plus ".pbs".
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace CYBEVIO.VLPaint
{
    public class VLTerrainPaintingMgr : MonoBehaviour
    {
        /// <summary>
        /// Holds a callback assigned before Init; once the painting object exists, the property
        /// reads and writes it directly.
        /// </summary>
        private Action<VLTerrainPaintData> onPaintOneStep;
        public Action<VLTerrainPaintData> OnPaintOneStep { get { if (_Terrainpainting != null) { return _Terrainpainting.OnPaintOneStep; } else return null; } set { if (_Terrainpainting != null) { _Terrainpainting.OnPaintOneStep = value; }
                else onPaintOneStep = value;
            } }

        /// <summary>
        /// Appended to caller paths: "/saves/map" is stored as "/saves/map.pbs".
        /// </summary>
        const string SUFFIX = ".pbs";


        private static VLTerrainPaintingMgr _Instance;

        private VLTerrainPainting _Terrainpainting;
        private bool _Inited = false;
        public static VLTerrainPaintingMgr Instance
        {
            get
            {
                // If no instance is cached, one is created on a new GameObject; the scene is not
                // searched for an existing one.
                if (_Instance == null)
                {
                    GameObject go = new GameObject("VLTerrainPaintingMgr");
                    _Instance = go.AddComponent<VLTerrainPaintingMgr>();
                }
                return _Instance;
            }
        }

        List<VLTerrainLine> lines = new List<VLTerrainLine>();
        public List<VLTerrainLine> TerrainLines { get { return lines; } }

        public void Init()
        {
            // Repeat calls return early, so the painting object and its tool state are created
            // only once.
            if(_Inited)
                return;
            _Terrainpainting = new VLTerrainPainting();
            _Terrainpainting.OnPaintOneStep = onPaintOneStep;
            _Terrainpainting.Init();
            _Inited = true;
        }

        /// <summary>
        /// Reads _Terrainpainting with no null check, so Init must have run first.
        /// </summary>
        public bool IsEnableEditor { get { return _Terrainpainting.IsEnableEditor; } }

        public void EnableEditor()
        {
            if (_Terrainpainting != null)
            {
                _Terrainpainting.EnableEditor();
            }
        }
        public void DisableEditor()
        {
            if (_Terrainpainting != null)
            {
                _Terrainpainting.DisableEditor();
            }
        }

        void Update()
        {
            if (_Terrainpainting != null)
            {
                // Painting input is handled only after Init has created the painting object.
                _Terrainpainting.Update();
            }
        }
        //切换模式 0-》画笔 1-》橡皮擦
        public void SwitchMode(int type)
        {
            if (_Terrainpainting != null)
            {
                _Terrainpainting.SwitchMode(type);
            }
        }
        /// <summary>
        /// 保存数据到路径
        /// </summary>
        /// <param name="absolutePath"></param>
        /// <returns></returns>
        public bool SavePainting(string absolutePath)
        {
            try
            {

                if (string.IsNullOrEmpty(absolutePath))
                {
                    Debug.LogError("路径错误");
                    return false;
                }

                // The directory is created at absolutePath itself, while the file is written
                // beside it as absolutePath + ".pbs".
                if (!Directory.Exists(absolutePath))
                {
                    Directory.CreateDirectory(absolutePath);
                }

                var path = absolutePath + SUFFIX;
                // WriteTo needs a MemoryStream; it copies the stream's whole contents to the file.
                var stream = _Terrainpainting.GetPaintingData() as MemoryStream;
                //定义负责写入硬盘上得一个文件的流兑现
                FileStream fs = null;
                if (!File.Exists(path))
                {
                    fs = File.Create(path);
                }
                else
                {
                    fs = File.OpenWrite(path);
                    // An existing file is truncated to zero first, so shorter data leaves no
                    // trailing bytes from the old contents.
                    fs.SetLength(0);
                }

                //写入字节数组数据到硬盘当中（）
                stream.WriteTo(fs);
                // The stream and the file are closed only on this success path.
                stream.Close();
                fs.Flush();//从缓存写入硬盘
                fs.Close();//关闭文件流对象
                return true;
            }
            catch (Exception ex)
            {

                // Any exception during the save is logged and reported as false.
                Debug.LogError(ex.Message);
                return false;
            }


        }

        /// <summary>
        /// 清除线
        /// </summary>
        public void ClearLine()
        {
            if (_Terrainpainting != null)
            {
                _Terrainpainting.ClearLine();
            }
        }
        /// <summary>
        /// 由外部调用,参数是不带后缀的绝对路径
        /// </summary>
        /// <param name="absolutePath"></param>
        /// <returns></returns>
        public bool LoadPainting(string absolutePath)
        {

            try
            {
                if (string.IsNullOrEmpty(absolutePath))
                {
                    Debug.LogError("路径错误");
                    return false;
                }
                var path = absolutePath + SUFFIX;
                // A missing file returns false with no error logged.
                if (!File.Exists(path))
                {
                    return false;
                }
                FileStream fs = File.OpenRead(path);
                // Loading runs Init if needed, so it can be the first call made on the manager.
                if(!_Inited)
                    Init();
                _Terrainpainting.LoadPainting(fs);
                fs.Close();
                return true;
                    


            }
            catch (Exception ex)
            {

                Debug.LogError(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// 设置当前画笔统一宽度
        /// </summary>
        /// <param name="width"></param>
        public void SetCurPaintWidth(float width)
        {
            // Rejects zero and negative widths; the call below then needs Init to have run, since
            // _Terrainpainting is not null-checked.
            if (width <= 0)
            {
                Debug.LogError("Width cannot be less than or equal to 0!");
                return;
            }
            _Terrainpainting.SetCurPaintWidth(width);
        }
        /// <summary>
        /// 设置当前画笔统一颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetCurPaintColor(Color color)
        {
            if (_Terrainpainting != null)
            {
                _Terrainpainting.SetCurPaintColor(color);
            }
        }
    }
}
