// The missing half of Text3DInputUtility (written from its callers and from the other half, which takes down
// what is set up here when editing ends): opening a text element for in-place editing.
using Autofac;
using PriviZo.ActionComponent;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using SylaTec;
using UnityEngine;

namespace EltaTix
{
    internal partial class Text3DInputUtility
    {
        /// <summary>
        /// Puts an input of type T on the text's object and starts editing it: an input still open on
        /// another text is ended first, the same text already being edited keeps its input. Returns
        /// the input, or null for a text without object.
        /// </summary>
        public T ShowInput<T>(ItemText itemText) where T : FlyingText3DInput
        {
            if (itemText == null || itemText.Root == null)
            {
                return null;
            }
            if (isFocus)
            {
                if (_itemText == itemText && _input is T)
                {
                    return (T)_input;
                }
                DeactivateInput();
            }

            _itemText = itemText;
            // The input focuses itself when enabled: caret at the end of the text.
            T input = itemText.Root.AddComponent<T>();
            _input = input;

            input.onEndEdit.AddListener(OnEndEdit);
            input.onValueChange.AddListener(OnValueChange);
            input.onCaretPositionChange.AddListener(OnCaretPositionChange);
            input.onSelectChange.AddListener(OnSelectChange);
            input.onStatisticMove.AddListener(OnStatisticMove);
            input.onStatisticKeyPress.AddListener(OnStatisticKeyPress);
            input.onStartKeyboardInput = OnStartKeyboardInput;
            input.onEndKeyboardInput.AddListener(OnEndKeyboardInput);
            input.onMouseEvent.AddListener(OnMouseEvent);
            input.onInputChar = OnInputChar;
            input.onDragInStart.AddListener(OnDragInStart);
            input.onDragInEnd.AddListener(OnDragInEnd);
            input.onDragOut.AddListener(OnDragStringOut);

            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged += OnSelectedItemsChange;
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            FocusControl.Instance.OnFocusChanged += OnFocusChanged;
            ActionModuleEvent.OnReadPlayActionEvent.AddListener(OnReadPlayActionEvent);
            ResetItemManager.Instance.OnResetItemCompleted += Instance_OnResetItemCompleted;
            AddSnapshotListener();

            if (itemText.Root.GetComponent<Text3DInputMouseCursor>() == null)
            {
                itemText.Root.AddComponent<Text3DInputMouseCursor>();
            }
            // The edited text casts no shadow while it is edited (given back in OnEndEdit).
            BasicOperation.MonoSingletonBase<ItemShadowManager>.Instance.SetUnShadowItem(itemText);
            RefreshAdjustRecordInfo();

            input.onEnterEdit.Invoke();
            _enterEditAction.Invoke();
            return input;
        }
    }
}
