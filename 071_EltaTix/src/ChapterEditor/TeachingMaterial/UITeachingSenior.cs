/*
 * Drives a four-step textbook picker: grade, then subject, then press (version), then copies. Each
 * step is a panel of toggle items in its own toggle group, built through the parent view's
 * AddItems. SetDatas must run first, because it stores the parent view that every later step uses.
 * Each Set step clears and hides every panel below it, shows its own panel and scrolls the
 * parent's scroll rect to it. The AutoSelect methods switch a toggle on, and through the item's
 * listener that fires its callback and starts the next step.
 */
using System;
using System.Collections.Generic;
using System.Net.Mime;
using DG.Tweening;
using ND3DPPTCommon.Extension;
using EltaTix.ChapterEditor.Items;
using PriviZo.ChapterSelection;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix.ChapterEditor.TeachingMaterial
{
	public class UITeachingSenior : MonoBehaviour
	{
		[TransformBind("gradepanel/other",typeof(RectTransform))]
		private RectTransform _gradepanelother;
		[TransformBind("gradepanel/other",typeof(ToggleGroup))]
		private ToggleGroup _otherToggleGroup;
		
		[TransformBind("subjecttitle",typeof(RectTransform))]
		private RectTransform _subjecttitle;
		[TransformBind("subjecttitle/loadingimg",typeof(Image))]
		private Image _loadingImage;
		[TransformBind("subjecttitle/loadingtxt",typeof(Text))]
		private Text _loadingText;
		
		[TransformBind("subjectpanel",typeof(RectTransform))]
		private RectTransform _subjectPanel;
		[TransformBind("subjectpanel",typeof(ToggleGroup))]
		private ToggleGroup _subjectToggleGroup;

		[TransformBind("versiontitle",typeof(RectTransform))]
		private RectTransform _versiontitlePanel;
		[TransformBind("versiontitle/loadingimg",typeof(Image))]
		private Image _versionLoadingImage;
		[TransformBind("versiontitle/loadingtxt",typeof(Text))]
		private Text _versionLoadingText;
		[TransformBind("versionpanel",typeof(RectTransform))]
		private RectTransform _versionPanel;
		[TransformBind("versionpanel",typeof(ToggleGroup))]
		private ToggleGroup _versionToggleGroup;

		[TransformBind("copiespanel",typeof(RectTransform))]
		private RectTransform _copiespanelParent;
		[TransformBind("copiespanel/content",typeof(RectTransform))]
		private RectTransform _copiespanel;
		[TransformBind("copiespanel",typeof(ToggleGroup))]
		private ToggleGroup _copiesToggleGroup;

		[TransformBind("copiespanel/Image",typeof(RectTransform))]
		private RectTransform _imageRectTransform;
		
		private UICourseTeachingMaterialView _parentView;
		
		void Awake()
		{
			UiBind.AutoSetField(this, transform);
			
			// Turns each spinner 10 degrees a frame, one full turn every 36 frames, but only while
			// its image is active. The null check also skips an image that Unity has destroyed.
			Observable.EveryGameObjectUpdate().Subscribe(_=>
			{
				if (_loadingImage != null && _loadingImage.gameObject.activeSelf)
					_loadingImage.transform.Rotate(Vector3.forward,-360f/36f);
			});
			
			Observable.EveryGameObjectUpdate().Subscribe(_=>
			{
				if (_versionLoadingImage != null && _versionLoadingImage.gameObject.activeSelf)
					_versionLoadingImage.transform.Rotate(Vector3.forward,-360f/36f);
			});
			
		}

		/// <summary>
		/// Called with true when a grade is picked, from the SetDatas callback.
		/// </summary>
		public void ActiveSubjectLoading(bool active)
		{
			_loadingImage?.gameObject.SetActive(active);
			_loadingText?.gameObject.SetActive(active);
		}
		/// <summary>
		/// Called with true when a subject is picked, from the SetSubjectDatas callback.
		/// </summary>
		public void ActivePublishingLoading(bool active)
		{
			_versionLoadingImage?.gameObject.SetActive(active);
			_versionLoadingText?.gameObject.SetActive(active);
		}
		public void SetDatas(UICourseTeachingMaterialView parentView, List<BookTypeModel> senior, 
			Action<BookTypeModel> callBack)
		{
			_parentView = parentView;
			
			ChapterCourseMgr.RemoveAllChild(_gradepanelother);

			// Each grade click first starts the subject spinner and then forwards the model. The
			// later panels start hidden until their data arrives.
			_parentView.AddItems(senior, _gradepanelother, _otherToggleGroup, UICourseTeachingMaterialView._spacing,
				(model) =>
				{
					ActiveSubjectLoading(true);
					callBack?.Invoke(model);
				});
			
			_subjecttitle.gameObject.SetActive(false);
			_subjectPanel.gameObject.SetActive(false);
			_versiontitlePanel.gameObject.SetActive(false);
			_versionPanel.gameObject.SetActive(false);
			_copiespanelParent.gameObject.SetActive(false);
		}
		

		public void AutoSelectGrade(BookTypeModel current)
		{
			// Grades match on title, while the other levels match on identifier. The toggle group
			// keeps only one toggle on. Setting isOn fires that item's listener and callback just
			// as a click would, unless the item has no chapters and so has no listener.
			for (int i = _gradepanelother.childCount-1; i >= 0 ; i--)
			{
				Transform child = _gradepanelother.GetChild(i);
				var item = child.GetComponent<UICourseToggleItem>();
				if (item.Model.target.title == current.target.title)
				{
					var toggle = item.GetComponent<Toggle>();
					toggle.isOn = true;
				}
			}
		}
		


		public void SetSubjectDatas(List<BookTypeModel> datas, Action<BookTypeModel> selectModel)
		{
			// Clears all three lower panels so that subjects, presses or copies from an earlier
			// grade never remain.
			ChapterCourseMgr.RemoveAllChild(_subjectPanel);
			ChapterCourseMgr.RemoveAllChild(_versionPanel);
			ChapterCourseMgr.RemoveAllChild(_copiespanel);

			_subjecttitle.gameObject.SetActive(true);
			_subjectPanel.gameObject.SetActive(true);
			_versiontitlePanel.gameObject.SetActive(false);
			_versionPanel.gameObject.SetActive(false);
			_copiespanelParent.gameObject.SetActive(false);
			
			_parentView.AddItems(datas, _subjectPanel, _subjectToggleGroup, UICourseTeachingMaterialView._spacing,
				(model) =>
				{
					ActivePublishingLoading(true);
					selectModel?.Invoke(model);
				});
			// Runs as a coroutine on this component, so it stops if this object is disabled before
			// it finishes.
			StartCoroutine(_parentView.ScrollToChild(_parentView.scroolRect, _subjecttitle));
		}

		public void AutoSelectSubject(BookTypeModel current)
		{
			for (int i = _subjectPanel.childCount-1; i >= 0 ; i--)
			{
				Transform child = _subjectPanel.GetChild(i);
				var item = child.GetComponent<UICourseToggleItem>();
				if (item.Model.identifier == current.identifier)
				{
					var toggle = item.GetComponent<Toggle>();
					toggle.isOn = true;
				}
			}
		}
		
		/// <summary>
		/// Unlike the subject step, picking a press starts no spinner; it only forwards the model.
		/// </summary>
		public void SetPressDatas(List<BookTypeModel> datas, Action<BookTypeModel> selectModel)
		{
			ChapterCourseMgr.RemoveAllChild(_versionPanel);
            ChapterCourseMgr.RemoveAllChild(_copiespanel);

			_versiontitlePanel.gameObject.SetActive(true);
			_versionPanel.gameObject.SetActive(true);
			_copiespanelParent.gameObject.SetActive(false);

			_parentView.AddItems(datas, _versionPanel, _versionToggleGroup, UICourseTeachingMaterialView._spacing,
				(model) => { selectModel?.Invoke(model); });
			StartCoroutine(_parentView.ScrollToChild(_parentView.scroolRect, _versiontitlePanel));
		}

		public void AutoSelectPress(BookTypeModel current)
		{
			for (int i = _versionPanel.childCount-1; i >= 0 ; i--)
			{
				Transform child = _versionPanel.GetChild(i);
				var item = child.GetComponent<UICourseToggleItem>();
				if (item.Model.identifier == current.identifier)
				{
					var toggle = item.GetComponent<Toggle>();
					toggle.isOn = true;
				}
			}
		}

		public void SetCopiesDatas(List<BookTypeModel> datas, Action<BookTypeModel> selectModel)
		{
			ChapterCourseMgr.RemoveAllChild(_copiespanel);
			_copiespanelParent.gameObject.SetActive(true);
			_parentView.AddItems(datas, _copiespanel, _copiesToggleGroup, UICourseTeachingMaterialView._spacing,
				(model) => { selectModel?.Invoke(model); });
			
			// Copies the content's current height onto the outer copies panel and keeps its width.
			// This comes after AddItems so that it reads the content height after the rows are
			// added.
			var imageSizeDelta = _copiespanelParent.sizeDelta;
			imageSizeDelta.y = _copiespanel.sizeDelta.y;
			_copiespanelParent.sizeDelta = new Vector2(imageSizeDelta.x,imageSizeDelta.y);
			
			StartCoroutine(_parentView.ScrollToChild(_parentView.scroolRect, _copiespanelParent));
		}

		public void AutoSelectCopies(BookTypeModel current)
		{
			// Copies match on identifier. Because the loop runs from last to first, when several
			// children match, the first child is the one set last.
			for (int i = _copiespanel.childCount-1; i >= 0 ; i--)
			{
				Transform child = _copiespanel.GetChild(i);
				var item = child.GetComponent<UICourseToggleItem>();
				if (item.Model.identifier == current.identifier)
				{
					var toggle = item.GetComponent<Toggle>();
					toggle.isOn = true;
				}
			}
		}
	}
}
