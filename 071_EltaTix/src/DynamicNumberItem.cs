/*
 * A clickable list entry for one dynamic-number kind, together with the serialisable config
 * classes that feed it. Awake wires the Button, finds the icon, the name text and the selection
 * marker, and clears the highlight. SetData then stores the entry, loads its GIF icon, sets the
 * name and, if the entry has a tip, attaches a hover tip. A click raises onSelect with the stored
 * entry, which the dialogs use to highlight and report the choice.
 */
using PriviZo.DynamicNumber;
using SylaTec;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace EltaTix
{
    class DynamicNumberItem : MonoBehaviour
    {
        [Serializable]
        public class OnNumberItemEvent : UnityEvent<DynamicNumberItemBaseJson>
        {
        }

        [SerializeField]
        [FormerlySerializedAs("onSelect")]
        OnNumberItemEvent _onSelect = new OnNumberItemEvent();

        RawImage _icon = null;
        Text _txtName = null;
        Transform _selectTran = null;
        GifPlugin.FreeImage.UniGifComponent _gifComp = null;

        DynamicNumberItemBaseJson _data;

        public OnNumberItemEvent onSelect {
            get { return _onSelect; }
            set { _onSelect = value; }
        }

        /// <summary>
        /// Before SetData this returns the enum's default value, so an item without data matches
        /// numberType only when that default is requested.
        /// </summary>
        public DynamicNumberType numberType { get { if (_data == null) return default(DynamicNumberType); return _data.numberType; } }

        void Awake()
        {
            // Unity runs Awake on AddComponent only when the object is active, and SetData relies
            // on the references found here.
            GetComponent<Button>().onClick.AddListener(OnClickItem);

            _icon = transform.Find("Icon").GetComponent<RawImage>();
            _txtName = transform.Find("Text").GetComponent<Text>();
            _selectTran = transform.Find("Icon/Select");

            Highlight(false);
        }

        public void SetData(DynamicNumberItemBaseJson data)
        {
            _data = data;
            LoadGif(Path.Combine(Application.streamingAssetsPath, _data.iconPath));
            _txtName.text = data.name;
            if (!string.IsNullOrEmpty(data.tip))
            {
                DynamicNumberMouseHoverTip.AddTip(gameObject, data.tip);
            }
        }

        void OnClickItem()
        {
            onSelect?.Invoke(_data);
        }

        public void Highlight(bool isHightlight)
        {
            _selectTran.gameObject.SetActive(isHightlight);
            // A selected name uses RGB (4, 140, 227) and an unselected one uses RGB (102, 122,
            // 142).
            _txtName.color = isHightlight ? new Color32(4, 140, 227, 255) : new Color32(102, 122, 142, 255);
        }

        void LoadGif(string gifFullPath)
        {
            // The GIF is loaded once per item, and later calls only resume it. A missing file is
            // logged and leaves _gifComp null, so the next call tries again.
            if (_gifComp == null)
            {
                if (File.Exists(gifFullPath))
                {
                    _gifComp = _icon.gameObject.GetOrAddComponent<GifPlugin.FreeImage.UniGifComponent>();
                    string fileName = Path.GetFileName(gifFullPath);
                    string localPath = gifFullPath.Replace(fileName, string.Empty);
                    _gifComp.Init(localPath, fileName, true, false, true, false, _3DPPT_IMAGE.Singleton<_3DPPT_IMAGE.ImageCompInitialize>.Instance.CachePath);
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't find word cloud gif." + gifFullPath);
                }
            }
            else
            {
                _gifComp.Resume();
            }
        }

        void OnDestroy()
        {
            _gifComp?.Delete();
        }
        
        void OnDisable()
        {
            _gifComp?.Pause();
        }
    }

    [Serializable]
    class DynamicNumberEntryJson
    {
        public List<DynamicNumberItemBaseJson> datas;
    }

    [Serializable]
    class DynamicNumberItemBaseJson
    {
        /// <summary>gif icon</summary>
        public string iconPath;
        public string name;
        public string tip;
        public DynamicNumberType numberType;
    }

    [Serializable]
    class DynamicNumberJson
    {
        public List<DynamicNumberItemJson> datas;
    }

    [Serializable]
    class DynamicNumberItemJson : DynamicNumberItemBaseJson
    {
        public DynamicNumberData data;
        public DynamicNumberPlayType startPlayType;
        public DynamicNumberPlayOver endPlayDo;
        public string group;
    }
}
