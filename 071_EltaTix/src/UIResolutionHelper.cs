using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using EltaTix;
using PriviZo.DataProvider.BaseData;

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
