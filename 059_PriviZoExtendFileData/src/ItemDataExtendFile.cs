/*
 * Holds an item's file name alongside the path and transform values inherited from BaseData.
 */
using PriviZo.DataProvider;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.DataProvider.BaseData;
namespace PriviZo.ExtendFileData
{
    public class ItemDataExtendFile : BaseData
    {
        public string fileName;
    }
}
