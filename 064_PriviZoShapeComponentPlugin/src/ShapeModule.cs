/*
 * Sets up the shape component when the module initializes. It hands the component's singleton a UI
 * root and the path of the shape asset bundle under the streaming assets folder.
 */
using PriviZo.ShapeComponent;
using System.IO;
using Tomato.Modularity;
using UnityEngine;

namespace PriviZo.ShapeComponentPlugin
{
    [ModuleAttribute(
    ModuleName = "3DPPT_ShapePlugin",
    OnDemand = false
)]
    public class ShapeModule : IModule
    {
        public void Initialize(object parameter)
        {
            GameObject canvas = GameObject.Find("Canvas");
            // If no "Canvas" object exists, the root is null rather than throwing an exception.
            Transform root = canvas == null ? null : canvas.transform;
            PriviZo.ShapeComponent.ShapeModule.Instance.Initlize(root, System.IO.Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/Shape/3dppt_shape.ab"));
        }
    }
}
