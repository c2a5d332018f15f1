/*
 * Holds a keyboard response: a key list, a key string, and down, up, begin and end flags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.MediaComponent
{
    //键盘响应内容
    public class KeyBoardResonseInfo
    {
        public List<KeyCode> keys;
        public string strKey;
        public bool IfDown;
        public bool IfUp;
        public bool isEventBegin;
        public bool isEventEnd;
    }
}
