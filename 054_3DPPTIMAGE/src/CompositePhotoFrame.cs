/*
 * Builds one photo frame out of several parts. Init reads the "frames" array of a frame entry,
 * picks the keyed IPhotoFrameItem named by each entry's "type" from the Autofac index, and
 * initialises it on the same GameObject. Later calls are forwarded to the parts in list order, and
 * the border getters read only the first part. DeleteComponent is the only place the parts are
 * torn down and the list emptied.
 */
using Autofac;
using Autofac.Features.Indexed;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace _3DPPT_IMAGE
{
    [Register]
    public class CompositePhotoFrame : IPhotoFrameItem
    {
        /// <summary>
        /// Autofac keyed lookup; the key is the "type" string of a frame entry.
        /// </summary>
        private IIndex<string, IPhotoFrameItem> _items;
        private IList<IPhotoFrameItem> pfItem;

        public CompositePhotoFrame(IIndex<string, IPhotoFrameItem> items)
        {
            _items = items;
            pfItem = new List<IPhotoFrameItem>();
        }

        /// <summary>
        /// Init appends without clearing, so a second call on one instance keeps the first parts
        /// too. Every part gets the same borderFactor and borderWrapper.
        /// </summary>
        public void Init(GameObject gameObj, JsonData data, float borderFactor, float borderWrapper)
        {
            JsonData jdata = data["frames"];
            for (int i = 0; i < jdata.Count; i++)
            {
                string type = jdata[i]["type"].ToString();
                IPhotoFrameItem item = _items[type];
                item.Init(gameObj, jdata[i], borderFactor, borderWrapper);
                pfItem.Add(item);
            }
        }

        public void DeleteComponent()
        {
            for (int i = 0; i < pfItem.Count; i++)
            {
                pfItem[i].DeleteComponent();
            }
            pfItem.Clear();
        }

        public void SetBorderFactor(float borderFactor)
        {
            for (int i = 0; i < pfItem.Count; i++)
            {
                pfItem[i].SetBorderFactor(borderFactor);
            }
        }

        public float GetBorderFactor()
        {
            // Returns 0 with no parts. Otherwise only the first part is read, which matches the
            // rest because Init and SetBorderFactor give all parts the same value.
            if (pfItem.Count > 0)
            {
                return pfItem[0].GetBorderFactor();
            }
            return 0;
        }

        public void SetBorderWrapper(float borderWrapper)
        {
            for (int i = 0; i < pfItem.Count; i++)
            {
                pfItem[i].SetBorderWrapper(borderWrapper);
            }
        }

        public float GetBorderWrapper()
        {
            if (pfItem.Count > 0)
            {
                return pfItem[0].GetBorderWrapper();
            }
            return 0;
        }

        public void RegisterResLoadedEvent(UnityAction OnResLoaded)
        {
            for (int i = 0; i < pfItem.Count; i++)
            {
                pfItem[i].RegisterResLoadedEvent(OnResLoaded);
            }
        }

        public void DeRegisterResLoadedEvent(UnityAction OnResLoaded)
        {
            for (int i = 0; i < pfItem.Count; i++)
            {
                pfItem[i].DeRegisterResLoadedEvent(OnResLoaded);
            }

        }

    }
}
