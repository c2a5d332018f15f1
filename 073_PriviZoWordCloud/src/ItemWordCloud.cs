// The word-cloud slide element (its missing file, written from its callers: the ItemWordCloud factory of 088 and the
// background of this part): the element's object, with the sphere of words its data describes.
using System;
using System.Collections.Generic;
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
        /// Told each time a word cloud starts or stops turning (the editor's play buttons follow it).
        /// </summary>
        public static event Action<ItemWordCloud, PlayEventType> onPlayStateChange;

        /// <summary>
        /// The words as last edited in the text dialog, applied or not.
        /// </summary>
        public List<WordCloudText> TempWordCloudText;

        /// <summary>
        /// What the editor keeps with this cloud between two openings of its text dialog (its undo stack).
        /// </summary>
        public object tempObj;

        WordCloudBehaviour Behaviour
        {
            get { return Root != null ? Root.GetComponent<WordCloudBehaviour>() : null; }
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
                Root.AddComponent<WordCloudSphereMouse>();
                RefreshWordCloud();
            }
            callback?.Invoke();
        }

        /// <summary>
        /// Lays the words out again as the data now has them (font, colours, repeat, radius).
        /// </summary>
        public void RefreshWordCloud()
        {
            ItemDataWordCloud data = ItemData;
            Behaviour?.ShowWordCloud(new WordCloud
            {
                items = data.Texts,
                type = data.Type,
                colorType = data.ColorType,
                repeat = data.Repeat,
                radius = data.Radius,
                fontName = data.FontName,
            });
        }

        /// <summary>
        /// Builds the cloud anew after its words changed: stopped, laid out, turned back to the start.
        /// </summary>
        public void UpdateWordCloud()
        {
            Stop();
            RefreshWordCloud();
            RefreshTransfrom();
        }

        /// <summary>
        /// Turns the sphere about its own vertical axis, one turn in the data's loop time.
        /// </summary>
        public void Play()
        {
            WordCloudBehaviour behaviour = Behaviour;
            if (behaviour != null)
            {
                behaviour.Play(new WordCloudSpherePlayData { time = ItemData.LoopTime, rotateAixs = Vector3.up, space = Space.Self });
                onPlayStateChange?.Invoke(this, PlayEventType.Play);
            }
        }

        public void Stop()
        {
            WordCloudBehaviour behaviour = Behaviour;
            if (behaviour != null)
            {
                behaviour.Stop();
                onPlayStateChange?.Invoke(this, PlayEventType.Stop);
            }
        }

        public void Pause()
        {
            WordCloudBehaviour behaviour = Behaviour;
            if (behaviour != null)
            {
                behaviour.Pause();
                onPlayStateChange?.Invoke(this, PlayEventType.Pause);
            }
        }

        public void Resume()
        {
            WordCloudBehaviour behaviour = Behaviour;
            if (behaviour != null)
            {
                behaviour.GoOn();
                onPlayStateChange?.Invoke(this, PlayEventType.Resume);
            }
        }

        public bool IsStop()
        {
            WordCloudBehaviour behaviour = Behaviour;
            return behaviour == null || behaviour.IsStop();
        }

        /// <summary>
        /// Lays the words out again on their sphere (after the element's transform was reset).
        /// </summary>
        public void RefreshTransfrom()
        {
            Behaviour?.RefreshTransform();
        }
    }
}
