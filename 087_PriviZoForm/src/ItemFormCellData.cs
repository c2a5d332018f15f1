/*
 * Holds the text data for one form cell and measures how tall the cell must be. The constructor
 * fills the text with the default font and size, no back colour, wrapping and equal padding on all
 * four sides. GetCellHeight lays the text out at a given width to get a height. Clone copies the
 * text data into a fresh instance.
 */
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using System;
using PriviZo.FlyingText3D.ItemText;
using UnityEngine;

namespace PriviZo.Form
{
public class ItemFormCellData : ICloneable
{
    private ItemDataText _text;
    public ItemDataText Text
    {
        get
        {
            // Created on first read, so Text never returns null.
            if (_text == null)
            {
                _text = new ItemDataText();
                _text.TextAdaption = TextAdaption.NoAdaptionButWrapText;
            }
            return _text;
        }
        set
        {
            _text = value;
        }
    }

    public ItemFormCellData()
    {
        TextInfo textInfo = FormUtility.GetTextInfo(FormSetting.DefaultFontSize,string.Empty);
        textInfo.hasBackColor = false;
        textInfo.fontFamilyName = FormSetting.DefaultFont;
        Text.CopyFrom(textInfo);
        Text.TextAdaption = TextAdaption.NoAdaptionButWrapText;
        Text.IsInfinityLineWidth = false;
        float fontYMax = FlyingText.GetFontYMax(FormSetting.DefaultFont, FormSetting.DefaultFontSize);
        // The same padding value is written to both the live and the default padding.
        Text.Padding.top = Text.Padding.bottom = Text.Padding.left = Text.Padding.right = FormConfig.TextPaddding;
        Text.DefaultPadding.top = Text.DefaultPadding.bottom = Text.DefaultPadding.left = Text.DefaultPadding.right = FormConfig.TextPaddding;
    }

    public float GetCellHeight(float width)
    {
        TextInfo textInfo = TextInfo.ParseTextInfo(Text);
        textInfo.textWidth = width;
        PriviZo.FlyingText3D.Attribute attribute = FlyingText.ParseToAttribute(textInfo, false, false);

        TextDataConversionUtility.Conversion(ref attribute);
        // Measured height plus vertical padding; for example a realHeight of 40 with 5 padding top
        // and bottom gives 50.
        var texHeight = attribute.realHeight + textInfo.padding.Vertical;
        // Results not above FormSetting.CellHeight are replaced by
        // FormConfig.EDITE_ITEM_TEXT_HEIGHT rather than by CellHeight itself.
        if (texHeight > FormSetting.CellHeight)
        {
            return texHeight;
        }
        else
            return FormConfig.EDITE_ITEM_TEXT_HEIGHT;
    }
    /// <summary>
    /// Gets the width and height of the cell.
    /// </summary>
    /// <param name="width">Width.</param>
    [System.Obsolete("Please don't use this.")]
    public void GetCellWidthAndHeight(float width, out float tw, out float th)
    {
        TextInfo textInfo = TextInfo.ParseTextInfo(Text);
        textInfo.textWidth = width;
        PriviZo.FlyingText3D.Attribute attribute = FlyingText.ParseToAttribute(textInfo, false, false);

        TextDataConversionUtility.Conversion(ref attribute);
        var texWidth = attribute.realWidth + textInfo.padding.Horizontal;
        var texHeight = attribute.realHeight + textInfo.padding.Vertical;
        if (texHeight > FormSetting.CellHeight)
        {
            th = texHeight;
        }
        else
        {
            th = FormConfig.EDITE_ITEM_TEXT_HEIGHT;
        }

        tw = texWidth;
    }

	/// <summary>
	/// Clone this instance.
	/// </summary>
	/// <returns>The clone.</returns>
	public object Clone()
	{
		// The new instance starts with constructor defaults, and its text is then overwritten by a
		// clone of this cell's text.
		ItemFormCellData itemFormCellData = new ItemFormCellData();
		if (_text != null)
		{
			itemFormCellData._text = Text.Clone() as ItemDataText;
		}

		return itemFormCellData;
	}
}
}
