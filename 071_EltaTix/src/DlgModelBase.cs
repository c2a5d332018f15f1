using UnityEngine;
using EltaTix;

/// <summary>
/// 模态对话框基类
/// </summary>
public class DlgModelBase : DlgFocusable
{
}
