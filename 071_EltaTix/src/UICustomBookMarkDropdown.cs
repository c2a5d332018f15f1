/*
 * Extends Unity's Dropdown so each option row shows an icon indented by a depth, the closed
 * control shows the selected option's icon, and PageUp/PageDown move the selection while the list
 * is open. DropdownItemImage is index-aligned with options: each entry's Key is the indent depth
 * and its Value the icon. Opening the list records the option count and rows per page. CreateItem
 * then pairs each new row with the next entry. Closing the list clears the rows so the next
 * opening starts again at entry 0.
 */
using BasicOperation;
using DG.Tweening;
using SylaTec;
using PriviZo.PPTPage;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UICustomBookMarkDropdown : Dropdown
{
    private GameObject _canvas;
    private RectTransform _scrollRectContent;
    private List<UICustomBookMarkDropdownItem> _dropdownItems;
    private List<KeyValuePair<int,Texture>> _dropdownItemImage;
    private bool _isOpen;
    /// <summary>
    /// Height of one row, read in Awake from the item text's parent rect; it divides the template
    /// height into rows per page and sets scroll offsets.
    /// </summary>
    private float _itemheight;
    private Vector2 _pos;
    private int _pageItemCount;
    private int _oriOptionsCount;
    private int _currSelectItemIndex;
    private RawImage _addressIMG = null;
    /// <summary>
    /// Static, so it is shared by every instance; it is set once a positive mouse axis movement is
    /// seen and is not reset here.
    /// </summary>
    private static bool _isUseMouse;
    public delegate void OnFontStylePreview(int value);
    public OnFontStylePreview OnMousePreview;
    public OnFontStylePreview OnNavPreview;

    public RawImage AddressIMG {
        get {
            // Looked up once and then kept; a child named AddressImage with a RawImage must exist.
            if (!_addressIMG) {
                _addressIMG = transform.Find("AddressImage").GetComponent<RawImage>();

            }
            return _addressIMG;
        }
    }
    /// <summary>
    /// Must be assigned, or read once through this getter, with at least one entry per option
    /// before the list opens, because CreateItem and SelectRealItem read the field directly.
    /// </summary>
    public List<KeyValuePair<int, Texture>> DropdownItemImage
    {
        get
        {
            if (_dropdownItemImage == null)
            {
                _dropdownItemImage = new List<KeyValuePair<int, Texture>>();

            }

            return _dropdownItemImage;
        }
        set
        {
            _dropdownItemImage = value;
        }
    }

    protected override void Awake()
    {
        _canvas = GameObject.Find("targetCanvas");
        _itemheight = itemText.transform.parent.GetComponent<RectTransform>().rect.height;
        _dropdownItems = new List<UICustomBookMarkDropdownItem>();

        onValueChanged.AddListener(SelectRealItem);
        base.Awake();
    }

    private void Update()
    {
        if (_isOpen)
        {
            if (Input.GetKeyDown(KeyCode.PageDown))
            {
                PageDownClick();
            }
            if (Input.GetKeyDown(KeyCode.PageUp))
            {
                PageUpClick();
            }

        }
        // 检测是否使用鼠标
        if (!_isUseMouse)
        {
            float x = Input.GetAxis("Mouse X");
            float y = Input.GetAxis("Mouse Y");

            if (x > 0 || y > 0)
            {
                // 使用鼠标操作选项
                _isUseMouse = true;

            }

        }
    }

    /// <summary>
    /// Destroys the open list before calling base, so reopening starts from an empty item list.
    /// </summary>
    protected override void OnDisable()
    {
        if (_dropdownListObj != null) {
            DestroyDropdownList(_dropdownListObj);
        }
        base.OnDisable();
    }

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Only the left button opens the list; the open flag and the arrow are updated before base
        // shows it.
        if (eventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Left)
        {
            _isOpen = true;
            SetArrowSprite();
            base.OnPointerClick(eventData);
        }
    }

    GameObject _dropdownListObj;
    private const float textOffset = 20.0f;
    private const float iconOffset = 4.0f;
    private const float dirOffset = 6.0f;
    
    /// <summary>
    /// Base creates rows in option order, so _dropdownItems.Count is the index of the option being
    /// built and picks its image entry. Text x is (20 + 6 × depth) × ScaleRatio and icon x is (4 +
    /// 6 × depth) × ScaleRatio; depth 2 at ratio 1 gives 32 and 16.
    /// </summary>
    protected override DropdownItem CreateItem(DropdownItem itemTemplate) {
        DropdownItem dropDownItem = base.CreateItem(itemTemplate);

        UICustomBookMarkDropdownItem item = dropDownItem.GetComponent<UICustomBookMarkDropdownItem>();
        if (item == null) {
            item = dropDownItem.gameObject.AddComponent<UICustomBookMarkDropdownItem>();

        }
        item.IconTexture.texture = _dropdownItemImage[_dropdownItems.Count].Value;
        dropDownItem.GetComponentInChildren<Text>().GetComponent<RectTransform>().anchoredPosition = new Vector2((textOffset + dirOffset * _dropdownItemImage[_dropdownItems.Count].Key) * ScreenResolutionHelper.ScaleRatio, dropDownItem.GetComponentInChildren<Text>().GetComponent<RectTransform>().sizeDelta.y / 2);

        item.IconTexture.GetComponent<RectTransform>().anchoredPosition = new Vector2((iconOffset + dirOffset * _dropdownItemImage[_dropdownItems.Count].Key) * ScreenResolutionHelper.ScaleRatio, 0);
        _dropdownItems.Add(item);
        return dropDownItem;
    }

    protected override GameObject CreateDropdownList(GameObject template) {
        _oriOptionsCount = options.Count;

        GameObject dropdown_list = base.CreateDropdownList(template);
        _dropdownListObj = dropdown_list;
        _currSelectItemIndex = value;
        // Whole rows that fit in the template: a template 300 high with 30-high rows gives 10.
        _pageItemCount = Mathf.FloorToInt(this.template.sizeDelta.y / _itemheight);
        _scrollRectContent = dropdown_list.transform.Find("Viewport/Content") as RectTransform;
        return dropdown_list;
    }

    protected override void DestroyDropdownList(GameObject dropdownList) {
        _isOpen = false;
        SetArrowSprite();
        // Emptying the row list resets CreateItem's index to 0 for the next opening.
        _dropdownItems.Clear();
        base.DestroyDropdownList(dropdownList);
    }

    protected override GameObject CreateBlocker(Canvas rootCanvas) {

        ScrollRect scrollRect = GetComponentInChildren<ScrollRect>();

        GameObject blocker = base.CreateBlocker(rootCanvas);
        blocker.layer = LayerMask.NameToLayer("UI");
        return blocker;
    }

    //更新Addrssbox上的下拉列表显示
    private void SelectRealItem(int type) {
        if (_isOpen) {
            _isOpen = false;

        }
        // Uses value rather than the type argument; from onValueChanged both hold the new
        // selection.
        AddressIMG.texture = _dropdownItemImage[value].Value;
    }

    /// <summary>
    /// Type 0 sets y to height − 1.5 × _itemheight − targetPos (600, 30, 300 give 255). If the
    /// content left below would not exceed the list height, it uses height − listRectHeight
    /// instead. Type 2 moves only when targetPos + current y falls outside height − listRectHeight
    /// … height. Other types do nothing.
    /// </summary>
    private void RefreshPosY(int index, int type = 0) {
        float height = _scrollRectContent.sizeDelta.y;
        float targetPos = _dropdownItems[index].GetComponent<RectTransform>().anchoredPosition.y;
        float currentPos = _scrollRectContent.anchoredPosition.y;
        float listRectHeight = template.sizeDelta.y;
        if (type == 0) {
            Vector2 newPos = new Vector2(0, height - _itemheight * 3 / 2 - targetPos);

            if (_scrollRectContent.rect.height - newPos.y > listRectHeight) {
                _scrollRectContent.anchoredPosition = newPos;
            } else {
                _scrollRectContent.anchoredPosition = new Vector2(0, height - listRectHeight);
            }

        }
        if (type == 2) {
            if (targetPos + currentPos > height) {
                _scrollRectContent.anchoredPosition = new Vector2(0, height - targetPos - _itemheight / 2);
            }
            if (targetPos + currentPos < height - listRectHeight) {
                _scrollRectContent.anchoredPosition = new Vector2(0, height - targetPos - listRectHeight + _itemheight / 2);
            }

        }
    }

    private void PageDownClick() {
        int index;
        int safeIndex;
        // Past the original options the step uses −6 and only the upper bound is clamped.
        // Otherwise the step is _pageItemCount − 4, clamped to 0 … count − 1: current 3 with 10
        // rows and 20 options gives 9.
        if (_currSelectItemIndex >= _oriOptionsCount) {
            index = _currSelectItemIndex - _oriOptionsCount + _pageItemCount - 6;
            safeIndex = index > _oriOptionsCount - 1 ? _oriOptionsCount - 1 : index;

        } else {
            index = _currSelectItemIndex + _pageItemCount - 4;
            safeIndex = index > _oriOptionsCount - 1 ? _oriOptionsCount - 1 : (index < 0 ? 0 : index);

        }

        // _pageItemCount, set when the list is created, sets the step size.
        _dropdownItems[safeIndex].GetComponent<Toggle>().Select();
        RefreshPosY(safeIndex, 2);
        _currSelectItemIndex = safeIndex;
    }

    private void PageUpClick() {

        // In range, a non-negative index is raised by 2, so the step back is also _pageItemCount −
        // 4: current 15 with 10 rows goes to 9, while current 5 gives −3 and lands on 0. Past the
        // original options the index is raised to at least _oriOptionsCount.
        int index = _currSelectItemIndex - _pageItemCount + 2;
        int safeIndex;
        if (_currSelectItemIndex >= _oriOptionsCount) {
            safeIndex = index < _oriOptionsCount ? _oriOptionsCount : index;


        } else {

            if (index < 0) {
                safeIndex = index < 0 ? 0 : index;


            } else {
                safeIndex = index + 2;
            }
        }
        _dropdownItems[safeIndex].GetComponent<Toggle>().Select();
        RefreshPosY(safeIndex, 2);
        _currSelectItemIndex = safeIndex;
    }
    /// <summary>
    /// Children named ArrowDown and ArrowUp must both exist; exactly one is active, and ArrowUp
    /// shows while the list is open.
    /// </summary>
    private void SetArrowSprite() {
        //显示特定的下拉箭头
        transform.Find("ArrowDown").gameObject.SetActive(!_isOpen);
        transform.Find("ArrowUp").gameObject.SetActive(_isOpen);
    }
}
