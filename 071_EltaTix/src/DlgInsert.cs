/*
 * Declares two dialog contracts: one reports whether stacked related dialogs exist, the other
 * validates a resource path and inserts it, with an optional callback.
 */
using SylaTec;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.InputEvent;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal interface IDlgsFriend
    {
        /// <summary>
        /// 存在与当前弹窗为上下关系的弹窗
        /// </summary>
        /// <returns></returns>
        bool haveFriendDlgs();
    }


    internal interface IInsertItem
    {
        bool IsValid(string resPath);
        void Insert(string resPath, Action<int,BaseInstance> callback = null);
    }
}
