/*
 * Exposes one shared ShortcutConfig through static state. The getter creates a default on first
 * use and the setter ignores null, so Config never returns null.
 */
using UnityEngine;

namespace BasicOperation
{
    public class ShortcutUtility
    {
        private static ShortcutConfig _config;
        public static ShortcutConfig Config { get 
            { 
                if(_config == null)
                {
                    _config = new ShortcutConfig();
                }
                return _config;
                
            } 
            set 
            { 
                if(value != null) 
                    _config = value; 
            } 
        }
    }
}
