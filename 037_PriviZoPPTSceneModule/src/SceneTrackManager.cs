/*
 * Reads camera points and PPT points from two JSON files in one folder and pairs them by position
 * into a list of SceneTrack entries. The list is held by a single lazily created shared instance.
 * Load reads each file only if it exists, and the PPT file also sets isWorld and Version. Callers
 * then fetch tracks by index or by count. Tracks accumulate across repeated Load calls until Clear
 * empties the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using PriviZo.PPTSceneModule;
using UnityEngine;

namespace PriviZo.PPTSceneModule
{
    public class SceneTrackManager
    {
        /// <summary>
        /// Lock object used only to guard the first creation of instance.
        /// </summary>
        private static object locker = new object();
        private static SceneTrackManager instance = null;

        public static SceneTrackManager Instance
        {
            get
            {
                // Double-checked creation: the outer check skips locking once the instance exists,
                // and the inner check stops two racing threads from each constructing one.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new SceneTrackManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Both fields are reset to false and 0 and then re-read on every LoadPPTPoints call, so a
        /// file without these keys does not keep values from an earlier load.
        /// </summary>
        public bool isWorld = false;
        public int Version = 0;

        /// <summary>
        /// Entries are kept in load order, so index i pairs the i-th entry of each source file.
        /// </summary>
        private List<SceneTrack> _sceneTrackSet = new List<SceneTrack>();

        /// <summary>
        /// Returns without change if either file name is null or empty. A missing file leaves its
        /// list null, so no tracks are added, although reading an existing PPT file still updates
        /// isWorld and Version. Exceptions are logged rather than thrown, and any pairs added
        /// before a failure remain in the list.
        /// </summary>
        public void Load(string path,string pptPointFileName,string camPointFileName)
        {
            if (string.IsNullOrEmpty(camPointFileName) || string.IsNullOrEmpty(pptPointFileName))
            {
                Debug.LogError("SceneTrackManager: config name is nulll.");
                return;
            }

            List<CameraPointData> camPoints = null;
            List<PPTPointData> pptPoints = null;
            try
            {
                string camPointPath = Path.Combine(path, camPointFileName);
                Debug.Log("## Uni Output ## cls:SceneTrackManager func:Load info:cam Point Path " + camPointPath);
                if (File.Exists(camPointPath))
                {
                    camPoints = LoadCamPoints(camPointPath);
                }

                string pptPointPath = Path.Combine(path, pptPointFileName);
                Debug.Log("## Uni Output ## cls:SceneTrackManager func:Load info:cam Point Path " + pptPointPath);
                if (File.Exists(pptPointPath))
                {
                    pptPoints = LoadPPTPoints(pptPointPath);
                }

                // The PPT count drives the loop and extra camera points are ignored. Example: with
                // 3 PPT points and 2 camera points, pairs 0 and 1 are added, then camPoints[2]
                // throws and the catch below logs it.
                if (pptPoints != null && camPoints != null)
                {
                    for (int i = 0; i < pptPoints.Count; i++)
                    {
                        SceneTrack trackData = new SceneTrack();
                        trackData.CamPoint = camPoints[i];
                        trackData.PPTPoint = pptPoints[i];

                        // Contains relies on SceneTrack's equality, so duplicates are skipped only
                        // as that equality defines them.
                        if (_sceneTrackSet != null && !_sceneTrackSet.Contains(trackData))
                        {
                            _sceneTrackSet.Add(trackData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        public void Clear()
        {
            if (_sceneTrackSet != null)
            {
                _sceneTrackSet.Clear();
            }
        }

        /// <summary>
        /// A negative or too-large index yields null instead of throwing.
        /// </summary>
        public SceneTrack GetSceneTrack(int index)
        {
            SceneTrack sceneTrack = null;

            if (index >= 0)
            {
                lock (_sceneTrackSet)
                {
                    if (index < _sceneTrackSet.Count)
                    {
                        sceneTrack = _sceneTrackSet[index];
                    }
                }
            }

            return sceneTrack;
        }

        /// <summary>
        /// Returns -1 when no entry matches; the match uses the == operator as SceneTrack defines
        /// it.
        /// </summary>
        public int GetSceneTrackIndex(SceneTrack sceneTrack)
        {
            return _sceneTrackSet.FindIndex(delegate (SceneTrack track)
            {
                return track == sceneTrack;
            });
        }

        public int GetSceneTrackCount()
        {
            int count = -1;
            lock (_sceneTrackSet)
            {
                count = _sceneTrackSet.Count;
            }

            return count;
        }

        /// <summary>
        /// Parses the file with JsonHelper.ParseConfig, re-parses the "PathPointInfos" array from
        /// its string form, and builds one PPTPointData per element. ParseConfig is called outside
        /// the try, so its exceptions reach Load's catch. A failure inside the loop keeps the
        /// points parsed so far. The metadata is read after the try, so isWorld and Version are
        /// still read when the array fails to parse.
        /// </summary>
        List<PPTPointData> LoadPPTPoints(string path)
        {
            List<PPTPointData> point = new List<PPTPointData>();
            if (!string.IsNullOrEmpty(path))
            {
                JToken jToken = null;
                JObject jObject = JsonHelper.ParseConfig(path);

                try
                {
                    if (jObject != null)
                    {
                        if (jObject.TryGetValue("PathPointInfos", out jToken))
                        {
                            JArray sceneFileInfoArray = JArray.Parse(jToken.ToString());
                            if (sceneFileInfoArray != null)
                            {
                                for (int j = 0; j < sceneFileInfoArray.Count; ++j)
                                {
                                    PPTPointData pathData = new PPTPointData();
                                    pathData.Parse(sceneFileInfoArray[j].ToObject<JObject>());

                                    if (point != null && !point.Contains(pathData))
                                    {
                                        point.Add(pathData);
                                    }
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }


                // Reset before reading so a missing or unparsable value yields false rather than
                // the previous load's value.
                isWorld = false;
                if (jObject != null)
                {
                    if (jObject.TryGetValue("isWorld", out jToken))
                    {
                        // TryParse writes false when the text is not a boolean, for example "yes";
                        // both "true" and "True" parse as true.
                        bool.TryParse(jToken.ToString(), out isWorld);
                    }
                }

                Version = 0;
                if (jObject != null)
                {
                    if (jObject.TryGetValue("Version", out jToken))
                    {
                        // A non-integer value such as "1.5" fails TryParse and leaves Version at
                        // 0.
                        int.TryParse(jToken.ToString(), out Version);
                    }
                }
            }

            return point;
        }

        /// <summary>
        /// Same array parsing as LoadPPTPoints, reading "CamPointInfos" without any metadata. Here
        /// the ParseConfig call sits inside the try, so its errors are logged and an empty list is
        /// returned.
        /// </summary>
        List<CameraPointData> LoadCamPoints(string path)
        {
            List<CameraPointData> point = new List<CameraPointData>();

            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    JToken jToken = null;
                    JObject jObject = JsonHelper.ParseConfig(path);

                    if (jObject != null)
                    {
                        if (jObject.TryGetValue("CamPointInfos", out jToken))
                        {
                            JArray sceneFileInfoArray = JArray.Parse(jToken.ToString());
                            if (sceneFileInfoArray != null)
                            {
                                for (int j = 0; j < sceneFileInfoArray.Count; ++j)
                                {
                                    CameraPointData pathData = new CameraPointData();
                                    pathData.Parse(sceneFileInfoArray[j].ToObject<JObject>());

                                    if (point != null && !point.Contains(pathData))
                                    {
                                        point.Add(pathData);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }

            return point;
        }
    }
}
