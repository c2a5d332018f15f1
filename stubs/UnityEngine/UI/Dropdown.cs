// Stands in for Unity's UnityEngine.UI.Dropdown: a list of options with a chosen value shown in the caption; a click opens the list (built from the template, one toggle an option) and choosing an item sets the value and raises onValueChanged.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        protected internal class DropdownItem : MonoBehaviour, IPointerEnterHandler, ICancelHandler
        {
            public Text text { get; set; }

            public Image image { get; set; }

            public RectTransform rectTransform { get; set; }

            public Toggle toggle { get; set; }

            public virtual void OnPointerEnter(PointerEventData eventData)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }

            public virtual void OnCancel(BaseEventData eventData)
            {
                Dropdown dropdown = GetComponentInParent<Dropdown>();
                if (dropdown != null)
                {
                    dropdown.Hide();
                }
            }
        }

        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public OptionData(Sprite image)
            {
                this.image = image;
            }

            public OptionData(string text, Sprite image)
            {
                this.text = text;
                this.image = image;
            }

            public string text { get; set; }

            public Sprite image { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        [System.NonSerialized]
        private readonly List<DropdownItem> m_Items = new List<DropdownItem>();

        private List<OptionData> m_Options = new List<OptionData>();

        private int m_Value;

        [System.NonSerialized]
        private GameObject m_Dropdown;

        [System.NonSerialized]
        private GameObject m_Blocker;

        [System.NonSerialized]
        private bool validTemplate;

        public RectTransform template { get; set; }

        public Text captionText { get; set; }

        public Image captionImage { get; set; }

        public Text itemText { get; set; }

        public Image itemImage { get; set; }

        public List<OptionData> options
        {
            get { return m_Options; }
            set
            {
                m_Options = value;
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>The chosen option's index, kept within the options; setting a new one raises onValueChanged.</summary>
        public int value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        private void Set(int value, bool sendCallback)
        {
            if (value == m_Value || options.Count == 0)
            {
                return;
            }
            m_Value = Mathf.Clamp(value, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback)
            {
                onValueChanged.Invoke(m_Value);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (captionImage != null)
            {
                captionImage.enabled = captionImage.sprite != null;
            }
            if (template != null)
            {
                template.gameObject.SetActive(false);
            }
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        protected override void OnDisable()
        {
            ImmediateDestroyDropdownList();
            if (m_Blocker != null)
            {
                DestroyBlocker(m_Blocker);
            }
            m_Blocker = null;
            base.OnDisable();
        }

        /// <summary>Shows the chosen option's text and image in the caption.</summary>
        public void RefreshShownValue()
        {
            OptionData data = m_Value >= 0 && m_Value < options.Count ? options[m_Value] : new OptionData();
            if (captionText != null)
            {
                captionText.text = data.text ?? string.Empty;
            }
            if (captionImage != null)
            {
                captionImage.sprite = data.image;
                captionImage.enabled = captionImage.sprite != null;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                this.options.Add(new OptionData(option));
            }
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        /// <summary>The template needs a Toggle under it; its item becomes a DropdownItem, and the template gets its own sorting canvas.</summary>
        private void SetupTemplate()
        {
            validTemplate = false;
            if (template == null)
            {
                Debug.LogError("The dropdown template is not assigned. The template needs to be assigned and must have a child GameObject with a Toggle component serving as the item.");
                return;
            }
            GameObject templateGo = template.gameObject;
            templateGo.SetActive(true);
            Toggle itemToggle = template.GetComponentInChildren<Toggle>();
            // Only the Toggle is checked. Unity also rejects a template whose itemText or
            // itemImage is not on the item or under it, which this stub accepts.
            validTemplate = itemToggle != null && itemToggle.transform != template;
            if (!validTemplate)
            {
                templateGo.SetActive(false);
                Debug.LogError("The dropdown template is not valid. The template must have a child GameObject with a Toggle component serving as the item.");
                return;
            }
            DropdownItem item = itemToggle.gameObject.AddComponent<DropdownItem>();
            item.text = itemText;
            item.image = itemImage;
            item.toggle = itemToggle;
            item.rectTransform = (RectTransform)itemToggle.transform;
            Canvas popupCanvas = templateGo.GetComponent<Canvas>();
            if (popupCanvas == null)
            {
                popupCanvas = templateGo.AddComponent<Canvas>();
            }
            popupCanvas.overrideSorting = true;
            popupCanvas.sortingOrder = 30000;
            if (templateGo.GetComponent<GraphicRaycaster>() == null)
            {
                templateGo.AddComponent<GraphicRaycaster>();
            }
            if (templateGo.GetComponent<CanvasGroup>() == null)
            {
                templateGo.AddComponent<CanvasGroup>();
            }
            templateGo.SetActive(false);
        }

        /// <summary>Opens the list: a copy of the template with one item an option (the chosen one on and selected) and a blocker behind it that closes it.</summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null)
            {
                return;
            }
            Canvas nearest = Canvas.FindCanvas(transform);
            if (nearest == null)
            {
                return;
            }
            Canvas rootCanvas = nearest.rootCanvas;
            if (!validTemplate)
            {
                SetupTemplate();
                if (!validTemplate)
                {
                    return;
                }
            }
            template.gameObject.SetActive(true);
            m_Dropdown = CreateDropdownList(template.gameObject);
            m_Dropdown.name = "Dropdown List";
            m_Dropdown.SetActive(true);
            m_Dropdown.transform.SetParent(template.transform.parent, false);
            DropdownItem itemTemplate = m_Dropdown.GetComponentInChildren<DropdownItem>();
            itemTemplate.gameObject.SetActive(true);
            m_Items.Clear();
            for (int i = 0; i < options.Count; ++i)
            {
                DropdownItem item = AddItem(options[i], itemTemplate);
                if (item == null)
                {
                    continue;
                }
                item.toggle.isOn = value == i;
                Toggle itemToggle = item.toggle;
                item.toggle.onValueChanged.AddListener(x => OnSelectItem(itemToggle));
                if (item.toggle.isOn)
                {
                    item.toggle.Select();
                }
            }
            template.gameObject.SetActive(false);
            itemTemplate.gameObject.SetActive(false);
            // Unlike Unity, the list is not positioned, sized to its items or kept inside the root
            // canvas here, and it appears at once with no alpha fade-in.
            m_Blocker = CreateBlocker(rootCanvas);
        }

        /// <summary>A full-screen object under the list that closes it when clicked.</summary>
        protected virtual GameObject CreateBlocker(Canvas rootCanvas)
        {
            GameObject blocker = new GameObject("Blocker");
            RectTransform blockerRect = blocker.AddComponent<RectTransform>();
            blockerRect.SetParent(rootCanvas.transform, false);
            blockerRect.anchorMin = Vector3.zero;
            blockerRect.anchorMax = Vector3.one;
            blockerRect.sizeDelta = Vector2.zero;
            Canvas blockerCanvas = blocker.AddComponent<Canvas>();
            blockerCanvas.overrideSorting = true;
            Canvas dropdownCanvas = m_Dropdown.GetComponent<Canvas>();
            blockerCanvas.sortingOrder = dropdownCanvas != null ? dropdownCanvas.sortingOrder - 1 : 29999;
            blocker.AddComponent<GraphicRaycaster>();
            Image blockerImage = blocker.AddComponent<Image>();
            blockerImage.color = Color.clear;
            Button blockerButton = blocker.AddComponent<Button>();
            blockerButton.onClick.AddListener(Hide);
            return blocker;
        }

        protected virtual void DestroyBlocker(GameObject blocker)
        {
            Destroy(blocker);
        }

        protected virtual GameObject CreateDropdownList(GameObject template)
        {
            return Instantiate(template);
        }

        protected virtual void DestroyDropdownList(GameObject dropdownList)
        {
            Destroy(dropdownList);
        }

        protected virtual DropdownItem CreateItem(DropdownItem itemTemplate)
        {
            return Instantiate(itemTemplate);
        }

        /// <summary>Called for each item as the list closes; the list object itself is destroyed after.</summary>
        protected virtual void DestroyItem(DropdownItem item)
        {
        }

        private DropdownItem AddItem(OptionData data, DropdownItem itemTemplate)
        {
            DropdownItem item = CreateItem(itemTemplate);
            item.rectTransform.SetParent(itemTemplate.rectTransform.parent, false);
            item.gameObject.SetActive(true);
            item.gameObject.name = "Item " + m_Items.Count + (data.text != null ? ": " + data.text : string.Empty);
            if (item.toggle != null)
            {
                item.toggle.isOn = false;
            }
            if (item.text != null)
            {
                item.text.text = data.text;
            }
            if (item.image != null)
            {
                item.image.sprite = data.image;
                item.image.enabled = item.image.sprite != null;
            }
            m_Items.Add(item);
            return item;
        }

        /// <summary>Closes the list and its blocker, and selects the dropdown again.</summary>
        public void Hide()
        {
            // The list is destroyed at once here. Unity first fades it out and destroys it after
            // the fade delay when the dropdown is active.
            ImmediateDestroyDropdownList();
            if (m_Blocker != null)
            {
                DestroyBlocker(m_Blocker);
            }
            m_Blocker = null;
            Select();
        }

        private void ImmediateDestroyDropdownList()
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i] != null)
                {
                    DestroyItem(m_Items[i]);
                }
            }
            m_Items.Clear();
            if (m_Dropdown != null)
            {
                DestroyDropdownList(m_Dropdown);
            }
            m_Dropdown = null;
        }

        private void OnSelectItem(Toggle toggle)
        {
            if (!toggle.isOn)
            {
                toggle.isOn = true;
            }
            int selectedIndex = -1;
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i].toggle == toggle)
                {
                    selectedIndex = i;
                    break;
                }
            }
            if (selectedIndex < 0)
            {
                return;
            }
            value = selectedIndex;
            Hide();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Show();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Show();
        }

        public virtual void OnCancel(BaseEventData eventData)
        {
            Hide();
        }
    }
}
