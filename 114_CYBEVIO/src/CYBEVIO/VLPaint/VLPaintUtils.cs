/*
 * Lazily created singleton that loads and caches stroke prefabs by paint ID. It also saves and
 * loads protobuf PaintingData files and converts stored points to Vector3 arrays. A paint ID
 * becomes an asset name through its Description attribute. That name is the cache key, so each
 * prefab is loaded from resources at most once. Stroke IDs 1 to 3 map to paint types through a
 * fixed table filled in the constructor.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using System.IO;
using System.Reflection;
using System.ComponentModel;

using Google.Protobuf;

namespace CYBEVIO.VLPaint
{
    public class VLPaintUtils
    {

        /// <summary>
        /// Loaded stroke prefabs, keyed by asset name.
        /// </summary>
        private Dictionary<string, GameObject> _strokeList;

        /// <summary>
        /// Fixed table of paint types for stroke IDs 1 to 3, filled in the constructor.
        /// </summary>
        private Dictionary<VLPaintID, VLPaintType> _paintDefaut = new Dictionary<VLPaintID, VLPaintType>();

        private static VLPaintUtils _instance;

        private VLPaintUtils()
        {
            _strokeList = new Dictionary<string, GameObject>();
            _paintDefaut.Add(VLPaintID.Stroke_TYPE_1, VLPaintType.NORMAL);
            _paintDefaut.Add(VLPaintID.Stroke_TYPE_2, VLPaintType.PARTICLE_LINES);
            _paintDefaut.Add(VLPaintID.Stroke_TYPE_3, VLPaintType.PARTICLE_POINTS);
        }
        public static VLPaintUtils Instance
        {
            get
            {
                // The instance is created on first access, with no locking.
                if (_instance == null)
                {
                    _instance = new VLPaintUtils();
                }
                return _instance;

            }
        }

        public GameObject GetStrokeByPaintID(VLPaintID id)
        {
            GameObject cur = null;
            string name = GetDesByPaintId(id);
            // On a cache miss the prefab is loaded by asset name and cached. A failed load is not
            // cached, so the next call tries again.
            if (!_strokeList.TryGetValue(name, out cur))
            {
                cur = global::VLPaint.PelmeNo.ResourceLoaderHelper.Instance.LoadAssetByName<GameObject>(name);
                if (cur == null)
                {
                    Debug.LogWarning("Object cannot be null");
                    return null;
                }
                _strokeList.Add(name, cur);
            }
            return cur;
        }

        /// <summary>
        /// 根据ID获得Asset名称
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private string GetDesByPaintId(VLPaintID id)
        {
            string desc = id.ToString();
            // Reads the Description attribute on the enum field. Without it, the enum member's
            // name is used as the asset name.
            object[] objectAttrs = id.GetType().GetField(desc).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (objectAttrs.Length == 0)
            {
                return desc;
            }
            else
            {
                DescriptionAttribute attr = (DescriptionAttribute)objectAttrs[0];
                return attr.Description;
            }
        }
        public void SavePaint(PaintingData data, string name)
        {

            // The ".pt" extension is added here and in ReadPaint, so callers pass the path without
            // it. The data is written to a temporary file first, so an existing file is only
            // replaced once the write has completed.
            string path = name + ".pt";
            string tmpPath = path + ".tmp";
            FileStream outStream = File.Create(tmpPath);
            try
            {
                data.WriteTo(outStream);
                outStream.Flush();
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.Message);
                outStream.Close();
                File.Delete(tmpPath);
                throw;
            }
            finally
            {
                outStream.Close();
            }
            // Copy with overwrite, then delete the temporary file. If serializing fails, the
            // temporary file is deleted and the exception is rethrown, leaving the old ".pt" file
            // untouched.
            File.Copy(tmpPath, path, true);
            File.Delete(tmpPath);
        }
        /// <summary>
        /// Returns null when the ".pt" file is missing, cannot be opened or cannot be parsed. These
        /// errors are logged as warnings and not thrown.
        /// </summary>
        public PaintingData ReadPaint(string name)
        {
            if (File.Exists(string.Format("{0}.pt", name)))
            {
                try
                {
                    FileStream inStream = File.OpenRead(name + ".pt");
                    try
                    {
                        PaintingData data = PaintingData.Parser.ParseFrom(inStream);
                        return data;
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning(e.Message);
                    }
                    finally
                    {
                        inStream.Close();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e.Message);
                }
            }
            return null;

        }
        public Vector3[] PointToArray(Google.Protobuf.Collections.RepeatedField<VectorData> points)
        {
            Vector3[] pos = new Vector3[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                // Copies each point's X, Y and Z in order, so the array index matches the field
                // index.
                pos[i] = new Vector3(points[i].X, points[i].Y, points[i].Z);
            }
            return pos;
        }
        public VLPaintType GetPaintTypeByID(VLPaintID id)
        {
            VLPaintType type;
            // IDs not in the table leave type at default(VLPaintType), the enum's zero value.
            _paintDefaut.TryGetValue(id, out type);
            return type;
        }

    }
}
