/*
 * Connects test buttons to PPTMediaPlayer's Play, Pause, Stop and both kinds of Rewind, and swaps
 * the visibility of the Play and Pause buttons as playback starts and pauses.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUASABEX.MediaPlayer {
public class PPTMediaPlayerTest : MonoBehaviour {
    public PPTMediaPlayer ffPlayer;

    public Button btnPlay;
    public Button btnPause;
    public Button btnStop;
    public Button btnRewindPause;
    public Button btnRewindPlay;
    public Button btnStopLast;

    private void Start() {
        btnPlay.onClick.AddListener(OnBtnPlay);
        btnPause.onClick.AddListener(OnBtnPause);
        btnStop.onClick.AddListener(OnBtnStop);
        btnRewindPlay.onClick.AddListener(OnBtnRewindPlay);
        btnRewindPause.onClick.AddListener(OnBtnRewindPause);
        ShowBtnPlay(true);
    }

    void OnBtnPlay()
    {
        ffPlayer.Play();
        ShowBtnPlay(false);
    }

    void OnBtnPause()
    {
        ffPlayer.Pause();
        ShowBtnPlay(true);
    }

    void OnBtnStop()
    {
        ffPlayer.Stop();
    }

    void OnBtnRewindPlay()
    {
        ffPlayer.Rewind(false);
    }

    void OnBtnRewindPause()
    {
        ffPlayer.Rewind(true);
    }

    void OnBtnStopLast()
    {
    }


    /// <summary>
    /// true shows Play and hides Pause; false does the reverse.
    /// </summary>
    void ShowBtnPlay(bool show)
    {
        btnPlay.gameObject.SetActive(show);
        btnPause.gameObject.SetActive(!show);
    }
}
}
