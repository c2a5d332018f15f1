using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using EltaTix;
using PriviZo.DataProvider.BaseData;
using PPTSceneComponent;
using PriviZo.Log;

namespace EltaTix
{
/// <summary>
/// Holds no state or behaviour.
/// </summary>
public class UIResolutionHelper
{
    public UIResolutionHelper()
    {
    }
}
}
