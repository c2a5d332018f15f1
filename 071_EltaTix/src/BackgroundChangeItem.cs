/*
 * One cell of the background list: it shows a snapshot for its track index, grows while hovered,
 * and raises events for apply-one, apply-all and click. The cell does not load snapshots itself.
 * OnEnable and SetData raise OnSnapshotSceneTrace with the index and SetIcon as the callback, and
 * the listener answers later through SetIcon. _pointIn records hover so the growth from an enter
 * is undone once, by either exit or disable. Apply clicks also log a statistic when the current
 * scene has a name.
 */
using System;
using GalroRo;
using SylaTec;
using PriviZo.Statistic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    public class BackgroundChangeItem : SelectedLoopItem<BackgroundChangeData>, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Enter multiplies sizes by EnterScale and exit by ExitScale / EnterScale, so with 1.05
        /// and 1 a width of 200 goes to 210 and back to 200.
        /// </summary>
        public float EnterScale = 1.05f;
        public float ExitScale = 1f;

        private RectTransform _scale;
        
        private RawImage _icon;
        private GameObject _noIcon;
        
        private RectTransform _selectState;
        private GameObject _current;
        private GameObject _applyPanel;
        private Button _apply;
        private Button _applyAll;

        /// <summary>
        /// True from a pointer enter until the matching exit or disable; guards against shrinking
        /// twice.
        /// </summary>
        private bool _pointIn;

        public event Action<BackgroundChangeData> OnApplyOneAction;
        public event Action<BackgroundChangeData> OnApplyAllAction;
        public event Action<BackgroundChangeData, RectTransform> OnClickedAction;

        public event Action<int, Action<int, Texture>> OnSnapshotSceneTrace;
        
        protected void Awake()
        {
            _selectState = TransformHelper.FindComponent<RectTransform>(transform, "SelectHov");
            _scale = TransformHelper.FindComponent<RectTransform>(transform, "Scale");
            _current = transform.Find("Scale/ApplyTip").gameObject;
            _applyPanel = transform.Find("Apply").gameObject;
            
            _icon = TransformHelper.FindComponent<RawImage>(transform, "Scale/Icon");
            _noIcon = transform.Find("Scale/NoIcon").gameObject;
            
            _apply = TransformHelper.FindComponent<Button>(transform, "Apply/BtnApplyOne", OnApplyOneEvent);
            _applyAll = TransformHelper.FindComponent<Button>(transform, "Apply/BtnApplyAll", OnApplyAllEvent);
        }

        /// <summary>
        /// A recycled item asks again for its snapshot here, because OnDisable cleared the texture;
        /// an item without data asks nothing.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            var data = GetData();
            if (data != null)
            {
                OnSnapshotSceneTrace?.Invoke(data.TrackIndex, SetIcon);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _icon.texture = null;
            // The hover growth is undone here because the item may be hidden while still enlarged;
            // otherwise the next enter would scale from the larger size.
            if (_pointIn)
            {
                _scale.sizeDelta *= ExitScale / EnterScale;
                _selectState.sizeDelta *= ExitScale / EnterScale;
            }
            _pointIn = false;
        }

        /// <summary>
        /// Null data is ignored and the old data stays. The placeholder shows until SetIcon
        /// answers, and the request is sent only while active in the hierarchy, since OnEnable
        /// sends it otherwise.
        /// </summary>
        public override void SetData(BackgroundChangeData data)
        {
            if (data == null)  return;
            
            base.SetData(data);
            _current.SetActive(data.Selected);
            _apply.GetComponentInChildren<MultiLanguageHelper>().UpdateLanguageKey(data.Selected ? "Common_Applied" : "Common_Apply");
            // Reapplies the hover visuals to the new data when the item is reused under the
            // pointer.
            ShowHighlight(_pointIn);

            _noIcon.SetActive(true);
            _icon.gameObject.SetActive(false);
            if (gameObject.activeInHierarchy)
            {
                OnSnapshotSceneTrace?.Invoke(data.TrackIndex, SetIcon);
            }
        }

        /// <summary>
        /// An answer for a track index other than the current data's is stale after reuse and is
        /// dropped. A null texture keeps the placeholder.
        /// </summary>
        private void SetIcon(int index, Texture texture)
        {
            if (GetData()?.TrackIndex != index)  return;

            var hasTexture = texture != null;
            _noIcon.SetActive(!hasTexture);
            _icon.gameObject.SetActive(hasTexture);
            _icon.texture = texture;
        }

        /// <summary>
        /// The event is raised first, then the statistic: PageNum is the 1-based track index, so
        /// index 0 is sent as 1.
        /// </summary>
        private void OnApplyOneEvent()
        {
            OnApplyOneAction?.Invoke(GetData());
            
            var currentScene = SceneDataManager.Instance.CurrentScene;
            var title = currentScene?.Name;
            if (!string.IsNullOrEmpty(title))
            {
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.Background_Change_Apply], new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"SceneName", title},
                    {"PageNum", (GetData().TrackIndex + 1).ToString()},
                });
            }
        }

        private void OnApplyAllEvent()
        {
            OnApplyAllAction?.Invoke(GetData());
            var currentScene = SceneDataManager.Instance.CurrentScene;
            var title = currentScene?.Name;
            if (!string.IsNullOrEmpty(title))
            {
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.Background_Change_ApplyAll], new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"SceneName", title},
                    {"PageNum", (GetData().TrackIndex + 1).ToString()},
                });
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _scale.sizeDelta *= EnterScale;
            _selectState.sizeDelta *= EnterScale;
            ShowHighlight(true);
            InteractButton();

            _pointIn = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // OnDisable has already shrunk an item that was hovered when it went away.
            if (!_pointIn) return;
            _scale.sizeDelta *= ExitScale / EnterScale;
            _selectState.sizeDelta *= ExitScale / EnterScale;
            ShowHighlight(false);

            _pointIn = false;
        }

        /// <summary>
        /// Both buttons need an open file with at least one page; apply-one is also off for the
        /// selected entry.
        /// </summary>
        private void InteractButton()
        {
            var currentFile = FileManager.Instance.CurrentFile;
            var fileInteractable = currentFile != null && currentFile.PageCount != 0;
            _apply.interactable = fileInteractable && !(GetData()?.Selected ?? false);
            _applyAll.interactable = fileInteractable;
        }

        private void ShowHighlight(bool show)
        {
            _selectState.gameObject.SetActive(show);
            _applyPanel.SetActive(show);
        }

        /// <summary>
        /// Replaces the base click handling without calling it, so only OnClickedAction fires.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            OnClickedAction?.Invoke(GetData(), transform as RectTransform);
        }
    }
}
