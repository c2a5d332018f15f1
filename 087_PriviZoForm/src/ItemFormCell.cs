/*
 * Builds and refreshes the scene object for one form cell. ParseTo creates a RectTransform under
 * the given parent that stretches to fill it, then builds a hidden 3D text object inside it from
 * the cell's ItemFormCellData. Fresh later sizes that text and its box collider to the cell
 * rectangle, re-renders the text and shows it, so ParseTo must run before Fresh has any effect.
 * Both creation and refresh switch Text3DSetting.TextLayerName to the form's text layer and
 * restore it afterwards.
 */
using UnityEngine;
using System;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.FlyingText3D;
using PriviZo.DataProvider.BaseData;
using UnityEngine.UI;

namespace PriviZo.Form
{
public class ItemFormCell {
	public RectTransform rectTransform;
	public ItemText itemText;
	private BoxCollider _itemTextBoxCollider;
    private ItemFormCellData _itemFormCellData;
	public Transform transModel;
    public ItemFormComp itemForm;
    /// <summary>
    /// Passed unchanged to ItemText.UpdateText on each refresh that is not going through a focused
    /// input field.
    /// </summary>
    public bool noAttributeChange = false;

    /// <param name="data">渲染数据</param>

	public ItemFormCell(ItemFormCellData data)
	{
        _itemFormCellData = data;
	}

	public ItemFormCellData ItemFormCellData
    {
        get
        {
            return _itemFormCellData;
        }
    }

	/// <summary>
	/// Creates the cell's text object.
	/// </summary>
	private void ItemTextParseTo()
	{
		// An earlier text object, if any, is destroyed before a new one is built from the cell
		// data.
		if (itemText != null)
		{
			UnityEngine.Object.Destroy(itemText.TransModel);
			itemText = null;
		}

		if (itemText == null)
		{
			itemText = new ItemText(ItemFormCellData.Text);
		}
		
		if (itemText != null)
		{
            // The global text layer setting is swapped to the form's text layer only around Create
            // and then restored, so other 3D text keeps its own layer.
            string layerName = Text3DSetting.TextLayerName;

		    Text3DSetting.TextLayerName = FormSetting.FormTextLayerName;

			itemText.Create(transModel.gameObject, null);
            Text3DSetting.TextLayerName = layerName;
            FormUtility.SetLayer(itemText.TransModel.gameObject, LayerMask.NameToLayer(FormSetting.FormTextLayerName), true);
            _itemTextBoxCollider = itemText.TransModel.gameObject.GetComponent<BoxCollider>();
			// The text starts hidden and first becomes visible in FreshCell, after it has been
			// sized to the cell.
			itemText.TransModel.gameObject.SetActive(false);
			itemText.IsNeedGizmos = false;
			itemText.TransModel.SetAsFirstSibling();
            itemText.TransModel.localScale = Vector3.one;

			ItemText t = itemText;
			// Each text object this ItemText reports back is routed to GetObjectCallBack, which
			// sets its sorting order through the owning itemForm.
			t.GetObjectCallBack = (UnityEngine.Events.UnityAction<ItemText, GameObject, int>)System.Delegate.Combine(t.GetObjectCallBack, new UnityEngine.Events.UnityAction<ItemText, GameObject, int>(GetObjectCallBack));
		}
	}

	public Transform ParseTo(Transform parent)
	{
		// Builds only once; later calls return the existing transform and ignore parent.
		if (transModel == null)
		{
            GameObject obj = new GameObject();
            obj.name = "TabeleCell";
            transModel = obj.transform;

            transModel.SetParent(parent, false);
            transModel.localPosition = new Vector3(0, 0, 0);
            transModel.localRotation = Quaternion.identity;
            transModel.localScale = Vector3.one;
            rectTransform = transModel.gameObject.GetComponent<RectTransform>();
            if(rectTransform == null)
                rectTransform = transModel.gameObject.AddComponent<RectTransform>();

            // Anchors at 0 and 1 with a zero size delta make the cell fill its parent rectangle.
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.sizeDelta = Vector2.zero;
            // Reassigned because adding a RectTransform replaces the object's plain Transform
            // component.
            transModel = rectTransform;

            ItemTextParseTo();
		}

		return transModel;
	}

	/// <summary>
	/// Destroy this instance.
	/// </summary>
	public void Destroy()
	{
		if (itemText != null)
		{
			UnityEngine.Object.Destroy(itemText.TransModel);
			itemText = null;
		}

		if (transModel != null)
		{
			UnityEngine.Object.Destroy(transModel.gameObject);
			transModel = null;
		}
	}

	public void Pack()
	{
		if (itemText != null)
		{
			itemText.Pack();
		}
	}

	    /// <summary>
    /// 刷新
    /// </summary>
    public void Fresh()
    {
        var dataValue = ItemFormCellData;
        FreshCell(dataValue);
    }

    /// <summary>
    /// 刷新
    /// </summary>
    void FreshCell(ItemFormCellData data)
    {
        if (data != null)
        {
            if (itemText != null)
            {
                // rectTransform exists whenever itemText does, because the text is only created
                // inside ParseTo after the rect is set up.
                itemText.Width = rectTransform.rect.width;
                itemText.Height = rectTransform.rect.height;
                if(_itemTextBoxCollider != null)
                    _itemTextBoxCollider.size = new Vector3(rectTransform.rect.width, rectTransform.rect.height, 0);
                

                string layerName = Text3DSetting.TextLayerName;

		        Text3DSetting.TextLayerName = FormSetting.FormTextLayerName;

                // While a FlyingText3DInput under the text has focus, that input gets the new size
                // and updates itself; otherwise the ItemText re-renders.
                FlyingText3DInput editText = itemText.TransModel.GetComponentInChildren<FlyingText3DInput>();
                if(editText != null && editText.IsFocus)
                {
                    editText.textWidth = itemText.Width;
                    editText.textHeight = itemText.Height;
                    editText.UpdateText();
                }
                else
                {
                    itemText.UpdateText(noAttributeChange);
                }

                

                Text3DSetting.TextLayerName = layerName;
                itemText.LocalPosition = Vector3.zero;
                itemText.TransModel.gameObject.SetActive(true);
            }
        }
    }

    private void GetObjectCallBack(ItemText itemText, GameObject textObject, int offset)
    {
        FormUtility.SetTextSortingOrder(itemForm, textObject, offset);
    }
}
}
