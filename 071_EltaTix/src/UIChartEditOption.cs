/*
 * Builds the chart edit options panel, where colour, gradient and material swatches are created
 * from one shared item prefab. Start loads that prefab from the chart edit asset bundle and finds
 * the content containers and controls under this object by name. Each Init method walks its list
 * and creates one swatch per entry under the matching container. It sets an Image colour, an Image
 * sprite or a MeshRenderer material. These methods depend on Start having set the prefab and
 * containers, and on their list being non-null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.ThreeDChart;
using ND3DPPTCommon;

namespace EltaTix
{
    /// <summary>
    /// 图表编辑界面更多选项面板
    /// </summary>
    public class UIChartEditOption : MonoBehaviour
    {

        InputField _inputFieldChartTitle;
        Slider _sliderChartSize;
        Transform _solidColorContent;
        Transform _gradientColorContent;
        Transform _materialContent;
        Button _btnConfirmAll;


        GameObject _itemPrefab;

        void Start()
        {
            _itemPrefab = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(ChartEditControl.Instance.ABPath, "ColorItem");

            _inputFieldChartTitle = AppUtility.FindDeepChild(gameObject, "ChartTitleInputField").GetComponent<InputField>();
            _solidColorContent = AppUtility.FindDeepChild(gameObject, "SolidColorContent");
            _gradientColorContent = AppUtility.FindDeepChild(gameObject, "GradientDataToggle");
            _materialContent = AppUtility.FindDeepChild(gameObject, "MaterialContent");
            _btnConfirmAll = AppUtility.FindDeepChild(gameObject, "ConfirmAllBtn").GetComponent<Button>();
            _sliderChartSize = AppUtility.FindDeepChild(gameObject, "ChartSizeSlider").GetComponent<Slider>();
        }

        /// <summary>
        /// Instantiates the prefab as a child of parent, then zeroes its local position so it
        /// starts at the parent's origin rather than at the prefab's stored offset.
        /// </summary>
        GameObject CreateItem(Transform parent)
        {
            GameObject obj = GameObject.Instantiate(_itemPrefab, parent);
            obj.transform.localPosition = Vector3.zero;
            return obj;
        }

        /// <summary>
        /// 纯色 数据
        /// </summary>
        List<Color> _solidColorList = null;
        /// <summary>
        /// Swatches follow list order; an empty list creates nothing, and a null list throws on
        /// Count.
        /// </summary>
        void InitSolidColor()
        {
            for (int i = 0; i < _solidColorList.Count; i++)
            {
                var obj = CreateItem(_solidColorContent);
                obj.GetComponent<Image>().color = _solidColorList[i];
            }
        }

        /// <summary>
        /// 渐变色 数据
        /// </summary>
        List<Sprite> _gradientColorList = null;
        void InitGradientColor()
        {
            for (int i = 0; i < _gradientColorList.Count; i++)
            {
                var obj = CreateItem(_gradientColorContent);
                obj.GetComponent<Image>().sprite = _gradientColorList[i];
            }
        }

        /// <summary>
        /// 贴图 数据
        /// </summary>
        List<Material> _materialList = null;
        /// <summary>
        /// The prefab must carry a MeshRenderer here, unlike the Image used by the other two
        /// methods, or GetComponent returns null and the assignment throws.
        /// </summary>
        void InitMaterialColor()
        {
            for (int i = 0; i < _materialList.Count; i++)
            {
                var obj = CreateItem(_materialContent);
                obj.GetComponent<MeshRenderer>().material = _materialList[i];
            }
        }

    }

}
