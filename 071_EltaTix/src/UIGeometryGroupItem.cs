/*
 * Shows one shape group: a localized title and a grid of items whose height goes into a
 * LayoutElement, so parent layouts reserve room for every row. Init must run first. It finds the
 * child parts, sets the title from the group's name key and subscribes to language changes;
 * OnDestroy removes that subscription. While the item is enabled, a coroutine keeps copying the
 * grid's preferred height into minHeight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PriviZo.ShapeComponent;
using SylaTec;
using UnityEngine.UI;
using MultiLanguage;

namespace EltaTix
{
    class UIGeometryGroupItem : MonoBehaviour
    {
        private ShapeGroup _groupData;

        public Text _groupName = null;

        private string _groupNameKey;
        private RectTransform _namePartRect;
        private RectTransform _groupItemPartRect;

        private LayoutElement _itemGroupLayout = null;
        private GridLayoutGroup gridGroup = null;

        private Coroutine _adaptCoroutine = null;

        public void Init(ShapeGroup info)
        {
            _namePartRect = transform.FindDeepChildComponent<RectTransform>("GroupName");
            _groupItemPartRect = transform.FindDeepChildComponent<RectTransform>("ItemGroup");
            gridGroup = _groupItemPartRect.GetComponent<GridLayoutGroup>();
            _itemGroupLayout = _groupItemPartRect.GetComponent<LayoutElement>();
            _groupData = info;
            if (_groupData != null)
            {
                _groupName = transform.FindDeepChildComponent<Text>("GroupNameText");
                // The group name is a key into MultiLanguageManager and is kept so the title can
                // be looked up again when the language changes.
                _groupNameKey = info.name;
                _groupName.text = MultiLanguageManager.Instance.GetStringByID(_groupNameKey);
            }
            _adaptCoroutine = StartCoroutine(AdaptGroupMinHeight());
            MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;
        }

        private void Instance_OnLanguageChanged(object sender, System.EventArgs e)
        {
            if (_groupName != null)
            {
                _groupName.text = MultiLanguageManager.Instance.GetStringByID(_groupNameKey);
            }
        }

        private void OnDestroy()
        {
            MultiLanguageManager.Instance.OnLanguageChanged -= Instance_OnLanguageChanged;
        }

        private void OnEnable()
        {
            _adaptCoroutine = StartCoroutine(AdaptGroupMinHeight());
        }

        private void OnDisable()
        {
            if (_adaptCoroutine != null)
            {
                StopCoroutine(_adaptCoroutine);
            }
        }

        public ShapeGroup GetGroupData()
        {
            return _groupData;
        }

        IEnumerator AdaptGroupMinHeight()
        {
            while (true)
            {
                // 延迟几帧 确保标题大小已经修改完成
                // 标题大小变化是由于windows下未修改css前的文字产生的，mac优需要修改
                yield return 3;
                _itemGroupLayout.minHeight = gridGroup.preferredHeight;
            }
        }

        public float GetGroupSizeDelta()
        {
            // Total height of the group: the grid's preferred height plus the title height plus 3,
            // for example 120 + 30 + 3 = 153.
            return gridGroup.preferredHeight + _namePartRect.sizeDelta.y + 3;
        }
    }
}
