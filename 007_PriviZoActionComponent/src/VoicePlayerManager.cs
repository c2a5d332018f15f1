/*
 * Plays one action's sound at a time: either a custom mp3 or wav file from disk through NAudio's
 * WaveOut, or a named clip from an asset bundle through a Unity AudioSource. PlaySound stops
 * whatever is playing, records the ActionData in an ActionVoicePlayInfo, starts playback and
 * launches a coroutine. The coroutine marks that info Complete once the clip length has elapsed or
 * the NAudio player stops or reaches the end. Update sees the Complete state and calls StopSound,
 * which releases the NAudio objects, clears the clip and raises the sound-finish event with the
 * finished ActionData.
 */
using System;
using System.Collections;
using System.IO;
using NAudio.Wave;
using UnityEngine;

namespace PriviZo.ActionComponent
{
    internal class VoicePlayerManager : MonoBehaviour
    {
        /// <summary>
        /// Non-null only while a sound started by PlaySound is active; StopSound clears it and
        /// passes its actionData to the finish event.
        /// </summary>
        private ActionVoicePlayInfo actionVoicePlayInfo = null;
        private AudioSource audioSource;
        private WaveStream waveStream = null;
        private WaveChannel32 waveChannel32 = null;
        private IWavePlayer iwavePlayer = null;
        /// <summary>
        /// Window handle handed to WaveOut in the editor; while it is IntPtr.Zero, the
        /// parameterless WaveOut constructor is used instead.
        /// </summary>
        private IntPtr mainWindowHandler = IntPtr.Zero;

        private static VoicePlayerManager instance;
        public static VoicePlayerManager Instance { get { return instance; } }

        void Awake()
        {
            // The last object to wake becomes the static instance; OnDestroy sets it back to null.
            instance = this;

            audioSource = gameObject.GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
            audioSource.playOnAwake = false;
        }

        void OnDestroy()
        {
            instance = null;
            StopSound();
        }

        void Update()
        {
            if (actionVoicePlayInfo != null)
            {
                // The coroutine only flags completion, and the stop and finish event happen here
                // in Update.
                if (actionVoicePlayInfo.playState == VoicePlayState.Complete)
                {
                    StopSound();
                }
            }
        }

        //For editor
        public void SetMainWindowHandler(IntPtr mainWindow)
        {
            this.mainWindowHandler = mainWindow;
        }

        public void PlaySound(ActionData actionData)
        {
            if (actionData != null)
            {
                if (actionData.soundType == ActionSoundType.Custom)
                {
                    // A null, empty or nonexistent path is skipped without logging, and any sound
                    // already playing keeps going.
                    if (!String.IsNullOrEmpty(actionData.soundPath) && File.Exists(actionData.soundPath))
                    {
                        try
                        {
                            {
                                // The format is picked by a case-insensitive substring test, so
                                // "Clip.MP3" uses Mp3FileReader and even "a.wav.bak" uses
                                // WaveFileReader; any other name leaves ws null and nothing
                                // changes.
                                string soundFilePath = actionData.soundPath.ToLower();
                                WaveStream ws = null;
                                if (soundFilePath.Contains(".mp3"))
                                {
                                    ws = new Mp3FileReader(actionData.soundPath);
                                }
                                else if (soundFilePath.Contains(".wav"))
                                {
                                    ws = new WaveFileReader(actionData.soundPath);
                                }

                                if (ws != null)
                                {
                                    // Stopping first raises the finish event for the previous
                                    // action before this action's info replaces it.
                                    StopSound();
                                    actionVoicePlayInfo = new ActionVoicePlayInfo();
                                    actionVoicePlayInfo.actionData = actionData;

                                    waveStream = ws;
                                    // The reader and its wrapper are both kept in fields so
                                    // StopSound can close each one.
                                    waveChannel32 = new WaveChannel32(ws);
                                    if (Application.isEditor && mainWindowHandler != IntPtr.Zero)
                                    {
                                        iwavePlayer = new WaveOut(mainWindowHandler);
                                    }
                                    else
                                    {
                                        iwavePlayer = new WaveOut();
                                    }
                                    iwavePlayer.Init(waveChannel32);
                                    iwavePlayer.Play();
                                    StartPlaySoundCheck();
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Errors from opening the file or starting the device are logged, not
                            // rethrown.
                            Debug.LogError(e);
                        }
                    }
                }
                else if (actionData.soundType != ActionSoundType.None)
                {
                    if (audioSource != null)
                    {
                        // The asset name is the enum name uppercased plus ".WAV"; for example, a
                        // value named Beep looks up "BEEP.WAV".
                        string soundName = String.Format("{0}.WAV", actionData.soundType.ToString().ToUpper());

                        // The bundle is loaded on each call and unloaded right after the clip
                        // lookup, whether or not the clip was found.
                        AssetBundle assetBundle = AssetBundleLoader.Instance.LoadAssetBundle(ActionModule.Instance.AssetBundleAssetsPath);
                        if (assetBundle != null)
                        {
                            AudioClip audioClip = AssetBundleLoader.Instance.LoadObjFromAB<AudioClip>(assetBundle, soundName);
                            if (audioClip != null)
                            {
                                StopSound();
                                actionVoicePlayInfo = new ActionVoicePlayInfo();
                                actionVoicePlayInfo.actionData = actionData;
                                audioSource.clip = audioClip;
                                audioSource.Play();
                                StartPlaySoundCheck();
                            }
                            else
                            {
                                Debug.LogError(String.Format("Action module load asset fail {0}", soundName));
                            }

                            AssetBundleLoader.Instance.UnloadAssetBundle(ActionModule.Instance.AssetBundleAssetsPath, assetBundle);
                        }
                        else
                        {
                            Debug.LogError(String.Format("Action module load asset fail {0}", ActionModule.Instance.AssetBundleAssetsPath));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops only when the given data is the same reference as the one playing, so a stop
        /// request for an earlier action leaves a newer sound alone.
        /// </summary>
        public void StopSound(ActionData actionData)
        {
            if (actionData != null && actionVoicePlayInfo != null)
            {
                if (actionVoicePlayInfo.actionData == actionData)
                {
                    StopSound();
                }
            }
        }

        /// <summary>
        /// Each resource is nulled after release, so repeated calls do nothing more, and the finish
        /// event fires at most once per started sound.
        /// </summary>
        internal void StopSound()
        {
            try
            {
                // Halting the check coroutine first keeps it from flagging completion after
                // teardown.
                StopPlaySoundCheck();

                if (iwavePlayer != null)
                {
                    iwavePlayer.Stop();
                    iwavePlayer.Dispose();
                    iwavePlayer = null;
                }

                if (waveChannel32 != null)
                {
                    waveChannel32.Close();
                    waveChannel32 = null;
                }

                if (waveStream != null)
                {
                    waveStream.Close();
                    waveStream = null;
                }

                if (audioSource != null && audioSource.clip != null)
                {
                    audioSource.Stop();
                    audioSource.clip = null;
                }

                if (actionVoicePlayInfo != null)
                {
                    ActionData actionData = actionVoicePlayInfo.actionData;
                    // Info is cleared before the event is invoked, so a handler that calls
                    // PlaySound or StopSound sees nothing playing and no second event is raised.
                    actionVoicePlayInfo = null;
                    ActionModuleEvent.OnActionSoundFinishEvent.Invoke(actionData);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        Coroutine coroutinePlaySoundCheck = null;
        private void StartPlaySoundCheck()
        {
            // Only one check coroutine runs at a time; a new sound replaces the previous check.
            StopPlaySoundCheck();
            coroutinePlaySoundCheck = StartCoroutine(DoCheckPlaySoundProgress());
        }

        IEnumerator DoCheckPlaySoundProgress()
        {
            bool isPlayCompeleted = false;
            if (audioSource != null && audioSource.clip != null)
            {
                // Unity clips are timed by their length instead of being polled; a 2.5 s clip is
                // flagged complete 2.5 s later in scaled time.
                yield return new WaitForSeconds(audioSource.clip.length);
                isPlayCompeleted = true;
            }
            else if (iwavePlayer != null || waveChannel32 != null || waveStream != null)
            {
                // NAudio playback is polled once per frame, and any one of the three end
                // conditions ends the loop.
                while (!isPlayCompeleted)
                {
                    yield return null;
                    if (iwavePlayer != null && iwavePlayer.PlaybackState == PlaybackState.Stopped)
                    {
                        isPlayCompeleted = true;
                    }
                    else if (waveChannel32 != null && waveChannel32.Position >= waveChannel32.Length)
                    {
                        isPlayCompeleted = true;
                    }
                    else if (waveStream != null && waveStream.Position >= waveStream.Length)
                    {
                        isPlayCompeleted = true;
                    }
                }
            }
            else
            {
                // With nothing loaded the info is flagged complete at once, so the next Update
                // stops it and raises the event.
                isPlayCompeleted = true;
            }

            if (isPlayCompeleted)
            {
                if (actionVoicePlayInfo != null)
                {
                    actionVoicePlayInfo.playState = VoicePlayState.Complete;
                }
            }

            coroutinePlaySoundCheck = null;
        }

        private void StopPlaySoundCheck()
        {
            if (coroutinePlaySoundCheck != null)
            {
                StopCoroutine(coroutinePlaySoundCheck);
            }
            coroutinePlaySoundCheck = null;
        }
    }

    /// <summary>
    /// Pairs the ActionData being played with its state, which starts as Playing until the check
    /// coroutine sets Complete.
    /// </summary>
    internal class ActionVoicePlayInfo
    {
        public ActionData actionData = null;
        public VoicePlayState playState = VoicePlayState.Playing;
    }

}
