/*
 * Measures an axis-aligned bounding box for each of a character's body models and caches the boxes
 * by part name. Init binds the character and fills the cache once. GetAABBInfo refreshes the cache
 * when enough real time has passed, then hands out a copy, so callers cannot alter the cache.
 * CalculateInfo measures every part with the character moved to the origin, unrotated and at unit
 * scale, then puts the transform back, so the boxes do not depend on where the character stands.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonUtility;

namespace HDAvatarEditer
{
    class CalculateAABB : MonoBehaviour
    {
        /// <summary>
        /// An interval of zero or below keeps the current refresh interval. lastUpdateTime is not
        /// set here, so the next GetAABBInfo call can recompute straight away.
        /// </summary>
        public void Init(CharacterBase character, float interval=-1.0f)
        {
            role = character;
            if (interval > 0.0f)
                updateInterval = interval;
            abInfos.Clear();
            CalculateInfo(out abInfos);
        }
        public void GetAABBInfo(out Dictionary<string, AABBINFO> infos,float interval=-1.0f)
        {
              infos=new Dictionary<string, AABBINFO>();
              if (interval > 0.0f)
                  updateInterval = interval;
              float updateTime = Time.realtimeSinceStartup;
              // For example, with an interval of 1.0 and the last refresh at 5.0, a call at 5.6
              // returns the cached boxes and a call at 6.2 recomputes them.
              if (Mathf.Abs(updateTime - lastUpdateTime) > updateInterval)
              {
                  lastUpdateTime = updateTime;
                  abInfos.Clear();
                  CalculateInfo(out abInfos);
              }

              foreach(var item in abInfos)
              {
                  infos.Add(item.Key, item.Value);
              }
        }
        /// <summary>
        /// Returns an empty dictionary when the role or its body models are missing. Two models
        /// with the same PartName make Dictionary.Add throw.
        /// </summary>
        void CalculateInfo(out Dictionary<string, AABBINFO> infos)
        {
            infos=new Dictionary<string, AABBINFO>();
            if(role==null||role.AvatarRole==null||role.AvatarRole.ModelsInBody==null||role.AvatarRole.ModelsInBody.Count==0)
            return;
            Vector3 pos =role.transform.position;
            Quaternion qua = role.transform.rotation;
            Vector3 scale = role.transform.localScale;
            role.transform.position = Vector3.zero;
            role.transform.rotation = Quaternion.identity;
            role.transform.localScale = Vector3.one;
            foreach(RolePartObj item in role.AvatarRole.ModelsInBody)
            {
                if(item.model==null)
                continue;
                
                Bounds bounds = item. model.GetWolrdBounds();
                AABBINFO aabbinfo = new AABBINFO();
                aabbinfo.maxPos = bounds.max;
                aabbinfo.minPos = bounds.min;
                infos.Add(item.PartName, aabbinfo);
            }
            role.transform.position = pos;
            role.transform.rotation = qua;
            role.transform.localScale = scale;
        }
        CharacterBase role = null;
        Dictionary<string, AABBINFO> abInfos=new Dictionary<string, AABBINFO>();
        float lastUpdateTime = 0f; 
        float updateInterval = 1.0f; //刷新时间

    }
}
