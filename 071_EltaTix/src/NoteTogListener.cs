/*
 * Sends a statistics event when a click lands on an object named BtnArrow, BtnNote or
 * ShowOrHideNote, judged by eventData.pointerPress; any other name sends nothing. Both note input
 * focus classes treat left clicks on children of this component as leaving note mode.
 */
using PriviZo.Statistic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EltaTix
{
    public class NoteTogListener : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            // Names are compared exactly, so renaming these objects stops their events.
            if (eventData.pointerPress.name == "BtnArrow")
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_NoteMenuPanelClick]);
            }
            if (eventData.pointerPress.name == "BtnNote")
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_NoteClick]);
            }
            if (eventData.pointerPress.name == "ShowOrHideNote")
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_ShowOrHideNotePanel]);
            }
        }
    }
}
