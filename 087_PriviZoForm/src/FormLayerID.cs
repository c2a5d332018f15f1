using UnityEngine;

namespace PriviZo.Form
{
/// <summary>
/// 这里所有的id 都是本地变量的id 不一定等于真正的layerID
/// </summary>
public static class FormLayerID
{
	/// <summary>
	/// 表格层ID
	/// </summary>
	/// <value>The layer form.</value>
	public static int LayerForm
    {
        get
        {
            // An empty layer name falls back to Default. A name Unity does not know makes
            // NameToLayer return -1.
            if(!string.IsNullOrEmpty(FormSetting.FormLayerName))
            {
     		    return LayerMask.NameToLayer(FormSetting.FormLayerName);
            }
            else
            {
                return LayerDefault;
            }
        }
	}

    /// <summary>
    /// unity layerID 0层
    /// </summary>
	public static int LayerDefault = LayerMask.NameToLayer("Default");
}
}
