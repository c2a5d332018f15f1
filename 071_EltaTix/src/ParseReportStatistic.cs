/*
 * Sends analytics events with fixed names for parse-report interactions through StatisticManager,
 * some with a label argument.
 */
using PriviZo.Statistic;

namespace EltaTix
{
    static class ParseReportStatistic
    {
        public static void CloseReportTip(bool autoClose)
        {
            // autoClose true records "Automatic" as the label, false records "Manual".
            StatisticManager.Instance.StatisticEvent("3dppt_ParseReport_CloseTip", autoClose ? "Automatic" : "Manual");
        }
        public static void ShowDetailReport()
        {
            StatisticManager.Instance.StatisticEvent("3dppt_ParseReport_ShowDetail");
        }
        public static void ShowFontList()
        {
            StatisticManager.Instance.StatisticEvent("3dppt_ParseReport_ShowFontList");
        }
        public static void SelectFont(string fontName)
        {
            // The chosen font name is sent as the event label exactly as passed.
            StatisticManager.Instance.StatisticEvent("3dppt_ParseReport_SelectFont", fontName);
        }
        public static void ShowAnimList()
        {
            StatisticManager.Instance.StatisticEvent("3dppt_ParseReport_ShowAnimList");
        }
        public static void SelectAnim(string animName)
        {
            // The chosen animation name is sent as the event label exactly as passed.
            StatisticManager.Instance.StatisticEvent("3dppt_ParseReport_SelectAnim", animName);
        }
        public static void ShowMoreReport()
        {
            StatisticManager.Instance.StatisticEvent("3dppt_ParseReport_ShowMore");
        }
        public static void Sure()
        {
            StatisticManager.Instance.StatisticEvent("3dppt_ParseReport_Sure");
        }
        public static void CloseReportDetail(bool close)
        {
            // close true records "Close" as the label, false records "Cancel".
            StatisticManager.Instance.StatisticEvent("3dppt_ParseReport_CloseReport", close? "Close":"Cancel");
        }
        public static void UploadFile()
        {
            StatisticManager.Instance.StatisticEvent("3dppt_ParseReport_UploadPPT");
        }
    }
}
