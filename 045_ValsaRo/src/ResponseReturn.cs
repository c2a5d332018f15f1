/*
 * Keeps a stack of back-action handlers. Register puts a handler on top, moving it there if it is
 * already present, and Unregister removes it. OnReturn calls only the most recently registered
 * handler and does nothing when the stack is empty.
 */
using System;
using System.Collections.Generic;

namespace ValsaRo
{
    class ResponseReturn
    {
        static List<IReturn> _returnList = new List<IReturn>();

        public static void Register(IReturn i)
        {
            if (_returnList.Contains(i))
            {
                _returnList.Remove(i);
            }
            _returnList.Add(i);
        }

        public static void Unregister(IReturn i)
        {
            if (_returnList.Contains(i))
            {
                _returnList.Remove(i);
            }
        }

        public static void OnReturn()
        {
            if(_returnList.Count > 0)
            {
                _returnList[_returnList.Count-1].OnReturn();
            }
        }
    }
}
