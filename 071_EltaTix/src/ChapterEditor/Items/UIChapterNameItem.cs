/*
 * Shows one chapter title as a toggle row. InitData fills the label and joins the shared group,
 * and on each toggle change it recolors the row and passes the chapter, this item and the new
 * state to the callback. Update resizes the row whenever the label's preferred height changes.
 */
using System;
using ND3DPPTCommon.Extension;
using PriviZo.ChapterSelection;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix.ChapterEditor.Items
{
	public class UIChapterNameItem : MonoBehaviour
	{
		[TransformBind("",typeof(RectTransform))]
		private RectTransform _current;
		[TransformBind("",typeof(Toggle))]
		private Toggle _toggle;
		[TransformBind("Label",typeof(Text))]
		private Text _label;
		[TransformBind("",typeof(LayoutElement))]
		private LayoutElement _layoutElement;
		[TransformBind("Background",typeof(Image))]
		private Image _background;
		private float _lastPreferredHeight;

		/// <summary>
		/// Fills the TransformBind fields, which InitData and RefreshSize need, so those can run
		/// only after Awake.
		/// </summary>
		private void Awake()
		{
			UiBind.AutoSetField(this, transform);
		}
		
		public ChapterInfo Model { get; set; }

		public void InitData(ChapterInfo model, ToggleGroup group, Action<ChapterInfo,UIChapterNameItem, bool> callBack)
		{
			Model = model;
			_label.text = model.title;
			_toggle.group = group;
			_toggle.onValueChanged.AddListener((isOn) =>
			{
				if (isOn)
				{
					_label.color = new Color(1f, 1f, 1f);
					_background.color = new Color(0.94f,0.62f,0.058f,1f);
				}
				else
				{
					_label.color = new Color(0.79f,0.79f,0.79f);
					_background.color = new Color(1f,1f,1f,0f);
				}
				callBack?.Invoke(model, this, isOn);
			});
		}

		/// <summary>
		/// 自动调整item高度
		/// </summary>
		public void RefreshSize()
		{
			_lastPreferredHeight = _label.preferredHeight;
			// The row count is the height ratio truncated, plus one. A preferred height of 50 over
			// a minHeight of 30 gives 1.67, so 2 rows and a height of 60; a preferred height of
			// exactly 60 gives 3 rows.
			float count = _label.preferredHeight / _layoutElement.minHeight;
			int c = (int) count + 1;
			_current.sizeDelta = new Vector2(_current.sizeDelta.x, c * _layoutElement.minHeight);
		} 
		
		private void Update()
		{
			if (Math.Abs(_lastPreferredHeight - _label.preferredHeight)>0)
			{
				RefreshSize();
			}
		}
	}
}
