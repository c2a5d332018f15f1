// The word-cloud slide element (its missing file, written from its callers: the ItemWordCloud factory of 088 and the
// background of this part): the element's object, with the sphere of words its data describes.
using System;
using PriviZo.DataProvider.BaseData;
using UnityEngine;

namespace PriviZo.WordCloud
{
    public class ItemWordCloud : BaseInstance
    {
        public ItemWordCloud(ItemDataWordCloud data)
        {
            Data = data;
        }

        public ItemDataWordCloud ItemData
        {
            get { return Data as ItemDataWordCloud; }
        }

        public float radius
        {
            get { return ItemData.Radius; }
        }

        /// <summary>
        /// Builds the element once: its object under the parent where the data puts it, the words
        /// laid out on their sphere (which the mouse can steer), then the callback.
        /// </summary>
        public override void Create(GameObject parent, Action callback)
        {
            if (Root == null)
            {
                ItemDataWordCloud data = ItemData;
                Root = new GameObject("WordCloud" + data.Id, typeof(BoxCollider));
                base.Create(parent, null);
                Root.transform.localPosition = data.LocalPosition;
                Root.transform.localEulerAngles = data.LocalRotation;
                Root.transform.localScale = data.LocalScale;
                WordCloudBehaviour behaviour = Root.AddComponent<WordCloudSphereMouse>();
                behaviour.ShowWordCloud(new WordCloud
                {
                    items = data.Texts,
                    type = data.Type,
                    colorType = data.ColorType,
                    repeat = data.Repeat,
                    radius = data.Radius,
                    fontName = data.FontName,
                });
            }
            callback?.Invoke();
        }

        /// <summary>
        /// Lays the words out again on their sphere (after the element's transform was reset).
        /// </summary>
        public void RefreshTransfrom()
        {
            WordCloudBehaviour behaviour = Root != null ? Root.GetComponent<WordCloudBehaviour>() : null;
            if (behaviour != null)
            {
                behaviour.RefreshTransform();
            }
        }
    }
}
