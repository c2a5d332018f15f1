/*
 * Lazily created registry mapping page keys to NdWebUIComponent instances. WebPluginMgrHelper
 * queries it for the active component when testing mouse focus. Removing an entry clears the
 * global ActiveFocus flag once no active component remains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CEF
{
    internal class WebComponentsMgr
    {
        private static WebComponentsMgr _instance;
        public static WebComponentsMgr Instance
        {
            get { return _instance ?? (_instance = new WebComponentsMgr()); }
        }


        private readonly Dictionary<Int32, NdWebUIComponent> _dictComponents = new Dictionary<int, NdWebUIComponent>();
        public Dictionary<Int32, NdWebUIComponent> DictComponents
        {
            get { return _dictComponents; }
        }

        /// <summary>
        /// A key already bound to a non-null component keeps it; only a missing key or a null entry
        /// is replaced.
        /// </summary>
        public void Add(int pageKey, NdWebUIComponent wp)
        {
            if ( DictComponents.ContainsKey( pageKey ) && DictComponents[pageKey] != null) return;
            DictComponents[pageKey] = wp;
        }

        public void Remove(int pageKey)
        {
            if (!DictComponents.ContainsKey(pageKey)) return;
            DictComponents.Remove(pageKey);
            TryResetActiveFocus();
        }

        public NdWebUIComponent Get(int pageKey)
        {
            NdWebUIComponent comp = null;
            DictComponents.TryGetValue(pageKey, out comp);
            return comp;
        }

        public bool IsActive(int pageKey)
        {
            bool ret = false;
            if ( DictComponents.ContainsKey( pageKey ) )
            {
                var comp = DictComponents[pageKey];
                ret = comp != null && comp.gameObject.activeInHierarchy;
            }
            return ret;
        }

        /// <summary>
        /// Returns the first focused component in dictionary enumeration order, or null.
        /// </summary>
        public NdWebUIComponent GetFocusComponent()
        {
            foreach(var pair in DictComponents)
            {
                if (pair.Value.IsFocus) { return pair.Value; }
            }
            return null;
        }

        private void TryResetActiveFocus()
        {
            if (GetActiveInHierarchyComponents().Count == 0)
            {
                InternalPluginHelper.ActiveFocus = false;
            }
        }

        /// <summary>
        /// The same list instance is cleared and refilled on each call, so a caller holding it sees
        /// its contents change on the next call.
        /// </summary>
        private readonly List<NdWebUIComponent> _lsCache = new List<NdWebUIComponent>();
        public List<NdWebUIComponent> GetActiveInHierarchyComponents()
        {
            _lsCache.Clear();
            foreach (var pair in DictComponents)
            {
                var comp = pair.Value;
                if( comp != null 
                    && comp.WebComponent != null 
                    && comp.WebComponent.WebContent != null
                    && comp.gameObject.activeInHierarchy)
                {
                    _lsCache.Add(comp);
                    // Stops at the first match, so the list holds at most one component.
                    break;
                }
            }
            return _lsCache;
        }

        /// <summary>
        /// Destroys every registered component and empties the registry, but keeps the instance, so
        /// Instance returns the same object afterwards.
        /// </summary>
        public static void UnInitialize()
        {
            if (_instance == null) return;
            foreach (var pair in _instance._dictComponents)
            {
                pair.Value.DoDestroy();
            }
            _instance._dictComponents.Clear();
        }
    }
}
