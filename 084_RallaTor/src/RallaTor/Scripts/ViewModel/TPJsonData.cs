/*
 * Serializable holder for one message name, empty by default.
 */
using System;

namespace RallaTor.Scripts.ViewModel
{
    // 序列化与反序列化
    [Serializable]
    class TPJsonData
    {
        public string MessageName = string.Empty;
    }
}
