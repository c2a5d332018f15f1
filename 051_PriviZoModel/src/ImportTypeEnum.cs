/*
 * Import states raised with model load events: start, in progress, success, failure, or abnormal
 * end.
 */
using PriviZo.DataProvider.BaseData;
using UnityEngine;
using UnityEngine.UI;

namespace PriviZo.Model {
    public enum ImportTypeEnum {
        StartImport = 0, //开始导入
        Importing = 1, //正在导入
        Success = 2,//导入成功
        Fail = 3, //导入失败
        Abnormal = 4   //导入异常
    }
}
