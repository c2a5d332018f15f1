/*
 * Shows a cursor image while a table parting line is hovered or dragged, using one cached instance
 * per line type. The cursor is created on first use from an asset bundle. OnMourseEnter must run
 * before OnDrag because it selects the current cursor. OnEndDrag hides that cursor, clears
 * IsDragging and invokes onEndDragAction.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using PriviZo.Form;
using UnityEngine.UI;

namespace PriviZo.Form.Drag
{
    public class TableCursorDrag
    {
        // 实例
        static TableCursorDrag _instance;
         /// <summary>
         /// Instances already created, keyed by line type; an entry that Unity has destroyed
         /// compares equal to null and is recreated.
         /// </summary>
         readonly Dictionary<PartingLineType,GameObject> _allcursorDictionary;
        /// <summary>
        /// Asset names per line type. Row lines use Cursor_vertical and Column lines use
        /// Cursor_horizontal.
        /// </summary>
        readonly Dictionary<PartingLineType, string> _allcursorDictionarypath;
        public bool IsDragging
        {
            get { return _isDragging; }
            set { _isDragging = value; }
        }

        bool _isDragging=false;
        /// <summary>
        /// A lazily created single instance; the constructor is private, so this is the only way to
        /// get one.
        /// </summary>
        public static TableCursorDrag Instance
        {
            get
            {
                if(_instance==null)
                {
                    _instance=new TableCursorDrag();
                }
                return _instance;
            }
        }

        public Action onEndDragAction;
        TableCursorDrag()
        {
            _allcursorDictionary=new Dictionary<PartingLineType, GameObject>();
            _allcursorDictionarypath=new Dictionary<PartingLineType, string>();
            _allcursorDictionarypath.Add(PartingLineType.Row,"Cursor_vertical");
            _allcursorDictionarypath.Add(PartingLineType.Column,"Cursor_horizontal");
        }

        void Ondeleteitem()
        {
            
        }

        void EndDrag(PartingLineType arg1)
        {
           
        }

        private GameObject _currentGameObject;
        /// <summary>
        /// Reuses the cached cursor for the type, otherwise loads and instantiates it from the
        /// asset bundle. A type with no asset name throws.
        /// </summary>
        void GetCursor(PartingLineType type)
        {
            if(_allcursorDictionary.ContainsKey(type) && _allcursorDictionary[type] != null)
            {
                _currentGameObject=_allcursorDictionary[type];
            }else
            {
                if(_allcursorDictionarypath.ContainsKey(type))
                {
                    GameObject origin = FormUtility.GetAssetFromAssetBundle<GameObject>(FormModule.Instance.AssetBundlePath,_allcursorDictionarypath[type]);
                     _currentGameObject = GameObject.Instantiate(origin) as GameObject;
                    _currentGameObject.name=type.ToString();
                    _allcursorDictionary[type]=_currentGameObject;
                    
                }else
                {
                    throw new Exception("Not Contain CursorGameobject :"+type);
                }
            }
        }

        /// <summary>
        /// Attaches the cursor to parent, keeping local values, and shows it with the given
        /// rotation and local position.
        /// </summary>
        public void OnMourseEnter(PartingLineType type,Vector3 rotation,Vector3 pos,Transform parent)
        {
            GetCursor(type);
             
            _currentGameObject.transform.SetParent(parent, false);
            _currentGameObject.transform.localPosition = Vector3.zero;
            // As the last sibling, the image is drawn after the other children of parent.
            _currentGameObject.transform.SetAsLastSibling();

            RawImage rawImage = _currentGameObject.GetComponent<RawImage>();
            rawImage.SetNativeSize();
            // The cursor image must not intercept raycasts, or it would block events meant for the
            // table beneath it.
            rawImage.raycastTarget = false;
            _currentGameObject.gameObject.SetActive(true);
            _currentGameObject.transform.eulerAngles = rotation;
            _currentGameObject.transform.localPosition = pos;
        }

       
        /// <summary>
        /// Moves the cursor chosen by the last OnMourseEnter; before any OnMourseEnter there is no
        /// cursor to move.
        /// </summary>
        public void OnDrag(Vector3 pos)
        {
            _currentGameObject.transform.localPosition = pos;
            
        }

       

        /// <summary>
        /// Hides whichever cursor is current, whatever type is passed, then invokes the end
        /// callback if one is set.
        /// </summary>
        public void OnEndDrag(PartingLineType type)
        {
            IsDragging = false;
            if (_currentGameObject != null)
            {
                _currentGameObject.gameObject.SetActive(false);
            }

            if(onEndDragAction!=null)
                onEndDragAction();
        }
            
    }
}
