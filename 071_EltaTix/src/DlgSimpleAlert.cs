/*
 * Opens a one-button alert that shows the given text and closes itself when its confirm button is
 * clicked.
 */
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgsimplealert.ab")]
    public class DlgSimpleAlert : DlgAlertBase
    {
        public static DlgSimpleAlert Open(string strCenter)
        {
            var dlgAlert = UIManager.Instance.Open<DlgSimpleAlert>();
            Text txtCenter = dlgAlert.transform.FindDeepChildComponent<Text>("TextCenter", true);
            Button btnConfirm = dlgAlert.transform.FindDeepChildComponent<Button>("BtnConfirm", true);
            txtCenter.text = strCenter;
            // The confirm button closes the alert through UIManager; the opened instance is
            // returned for any further setup.
            btnConfirm.onClick.AddListener(() =>
            {
                UIManager.Instance.Close<DlgSimpleAlert>();
            });
            return dlgAlert;
        }
    }
}
