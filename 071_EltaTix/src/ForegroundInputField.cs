/*
 * Extends InputField so callers can attach plain callbacks to selection and deselection. Each
 * callback runs after the base handling, and only when it has been assigned.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
  /// <summary>
  /// 重写的InputField组件,重载了OnSelect与OnDeselect方法
  /// </summary>
  public class ForegroundInputField : InputField
  {
    public UnityEngine.Events.UnityAction onSelect;

    public UnityEngine.Events.UnityAction onDeselect;

    public override void OnSelect(BaseEventData eventData)
    {
      base.OnSelect(eventData);
      onSelect?.Invoke();
    }

    public override void OnDeselect(BaseEventData eventData)
    {
      base.OnDeselect(eventData);
      onDeselect?.Invoke();
    }
  }
}
