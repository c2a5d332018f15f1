/*
 * Subclass of Unity's Button that adds no behaviour; only its type sets it apart.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace RenleNix.UISystem
{
    /// <summary>
    /// 1、3d-ui使用需要使用该脚本的button。
    /// </summary>
    public class FrameworkButton : Button
    {
        public FrameworkButton()
        {
            
        }
    }
}
