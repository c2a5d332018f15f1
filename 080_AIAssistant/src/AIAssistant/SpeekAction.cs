/*
 * Makes the current character speak a line while an AnimationAction plays alongside it. The audio
 * comes from text-to-speech or from a local audio file. DoCoroutine calls ActionStart, which picks
 * the animation and starts getting the audio. OnGetAudio hands the clip to the current
 * AudioPlayer, whose start callback SpeekStart launches the animation and whose end or cancel
 * callbacks reach SpeekEnd. The coroutine polls each frame until the condition chosen by _endType
 * holds or the character object is deactivated. isSpeekComplete is the shared guard: once it is
 * set, late audio results and repeated end calls are ignored.
 */
using Audio;
using CharacterComponent;
using HelpTools;
using MessageCommandFrame;
using System.Collections;
using System.IO;
using Text2Audio;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace AIAssistant
{
    /// <summary>
    /// 说话动作处理
    /// </summary>
    public class SpeekAction : IActionCoroutine
    {
        /// <summary>
        /// 说话时播放的动画
        /// </summary>
        public AnimationAction animationAction;

        /// <summary>
        /// Exactly one audio source is filled in: the file constructor sets the path and leaves the
        /// text empty, and the text constructor does the opposite.
        /// </summary>
        private string _filePath;
        private string _speechText;
        private string _bubbleText;
        private AudioPlayer _audioPlayer;
        private AudioClip _clip;
        private System.IDisposable _playAnimTask;
        private GameObject characterObj;

        /// <summary>
        /// 问题文本
        /// </summary>
        private string question;
        private System.Action<string> onSpeekFail;
        private System.Action onActionStart;
        private bool isActionComplete = false;
        private bool isSpeekComplete = false;
        private bool isAnimationComplete = false;
        private EndType _endType = EndType.bySpeek;
        private int _timeForCloseBubbleWitoutSpeech = 6;
        private bool isBubbleAutoHide = true;
        private SpeakType speakType = SpeakType.normal;
        private bool bNeedShowBubbleText = false;
        private string strNoShowBublle = "DontShowBubble";

        /// <summary>
        /// Text constructor. An empty bubbleText falls back to the speech text, and the chosen
        /// bubble text then goes through FiltBubbleText.
        /// </summary>
        public SpeekAction(string speechText, string bubbleText = "", bool autoHideBubble = true, System.Action<string> onSpeekFail = null, System.Action onStart = null)
        {
            isBubbleAutoHide = autoHideBubble;
            _filePath = string.Empty;
            _speechText = speechText;
            _bubbleText = bubbleText;
            this.onSpeekFail = onSpeekFail;
            this.onActionStart = onStart;
            if (string.IsNullOrEmpty(_bubbleText))
            {
                _bubbleText = speechText;
            }
            else
            {
                if(_bubbleText == strNoShowBublle)
                {
                    bNeedShowBubbleText = false;
                }
            }
            _bubbleText = CommonUtility.FiltBubbleText(_bubbleText);
        }

        /// <summary>
        /// File constructor. There is no speech text, so the TTS path is not used, and the bubble
        /// starts empty and hides automatically.
        /// </summary>
        public SpeekAction(string filePath, System.Action<string> onSpeekFail, System.Action onStart)
        {
            isBubbleAutoHide = true;
            _speechText = string.Empty;
            _filePath = filePath;
            _bubbleText = string.Empty;
            this.onSpeekFail = onSpeekFail;
            this.onActionStart = onStart;
            if (!string.IsNullOrEmpty(_bubbleText))
            {
                if (_bubbleText == strNoShowBublle)
                {
                    bNeedShowBubbleText = false;
                }
            }
        }

        public IEnumerator DoCoroutine()
        {

            // With no character, the action ends without audio, animation or callbacks; it still
            // yields one frame under MultiCommand.
            if (CharacterModuleManager.Instance.CurCharacter == null)
            {
                if (ConfigManager.Instance.SettingData.MultiCommand)
                    yield return null;
                yield break;
            }
            ActionStart();
            while (true)
            {
                if(!isActionComplete)
                {
                    // bySpeek is the default; ActionStart switches to byBoth when the animation is
                    // the exit animation.
                    switch (_endType)
                    {
                        case EndType.bySpeek:
                            if (isSpeekComplete)
                            {
                                isActionComplete = true;
                            }
                            break;
                        case EndType.byAnim:
                            if (isAnimationComplete)
                            {
                                isActionComplete = true;
                            }
                            break;
                        case EndType.byBoth:
                            if (isAnimationComplete && isSpeekComplete)
                            {
                                isActionComplete = true;
                            }
                            break;
                    }
                }

                if (isActionComplete)
                {
                    break;
                }

                // characterObj is set only once audio starts playing, so from then on,
                // deactivating the character cancels the speech and stops this loop.
                if (characterObj != null && !characterObj.activeSelf)
                {
                    OnCancel();
                    break;
                }
                // Polls once per frame, after rendering.
                yield return new WaitForEndOfFrame();
            }


            ActionEnd();

        }

        /// <summary>
        /// Stops playback, ends the speech as not completed, and disposes the running animation.
        /// </summary>
        public void OnCancel()
        {
            if (_audioPlayer != null)
            {
                _audioPlayer.Stop();
            }
            SpeakCancel();
            StopAnimation();
        }
        private static void TransAnimParam(ref string animParam)
        {
            //部分角色没有说话类型的动画
            CharacterEx character = CharacterModuleManager.Instance.CurCharacter;
            if (character != null)
            {
                // For character IDs 15 and 16, the speak animation replaces the talk animation.
                int curId = character.DataEx.ID;
                if (curId == 15 || curId == 16)
                {
                    animParam = AnimationUtility.AnimType_Speak;
                }
            }
        }

        private void ActionStart()
        {
            //当前动画为空(如没有触发动画，或动作退场)，则自动播放说话动画  当前动画为退场，动作为退场，则当前的退场动画为播放到最后
            if (animationAction == null)
            {
                string animParam = AnimationUtility.AnimType_Talk;
                TransAnimParam(ref animParam);
                // The default talk animation is created only when the command supplied no
                // animation.
                animationAction = new AnimationAction(animParam, "-1", 1);
            }
            else if (animationAction.AnimType == AnimationUtility.AnimType_Exeunt)
            {
                // With the exit animation, the action waits until both the speech and the
                // animation have finished.
                _endType = EndType.byBoth;
            }

            if (!string.IsNullOrEmpty(_filePath))
            {
                try
                {
                    if (File.Exists(_filePath))
                    {
                        // The extension is lowercased, so ".MP3" and ".mp3" are handled alike.
                        string ext = Path.GetExtension(_filePath).ToLower();
                        if (ext.Equals(".mp3"))
                        {
                            // MP3 data is decoded from the file bytes in this call; decoding
                            // errors go to OnGetAudioError.
                            AudioClip clip = AudioHelper.FromMp3Data(File.ReadAllBytes(_filePath), OnGetAudioError);
                            if (clip != null)
                            {
                                OnGetAudio(clip);
                            }
                        }
                        else if (ext.Equals(".wav") || ext.Equals(".ogg"))
                        {
                            // WAV and OGG files load asynchronously through the LoadAudio
                            // coroutine, which ends in OnGetAudio or OnGetAudioError.
                            Task.CreateTask(LoadAudio(_filePath));
                        }
                        else
                        {
                            // Any other extension, or a missing file below, ends the speech as
                            // cancelled at once.
                            SpeakCancel();
                        }
                    }
                    else
                    {
                        SpeakCancel();
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogError("###Uni Cs SpeekAction Func: ActionStart error: " + e.Message);
                    // A thrown exception is reported to the caller and then cancels the speech.
                    onSpeekFail?.Invoke(e.Message);
                    SpeakCancel();
                }
            }
            else if (!string.IsNullOrEmpty(_speechText))
            {
                Debug.Log(" ## Uni Output ## cls:SpeekAction func:ActionStart info: Speak !! " + _speechText);
                int voiceType = CharacterModuleManager.Instance.CurCharacter.DataEx.VoiceType;
                // The voice comes from the character data. If this TTS request fails,
                // OnGetAudioError tries a second TTS service before reporting failure.
                TTSManager.Instance.GetBaiduTTSAudioClip(_speechText, voiceType, OnGetAudio, OnGetAudioError);
            }
            else
            {
                DoActionWithoutSpeech();
            }
        }

        private void OnGetAudioError(string errorInfo)
        {
            // Once the speech has ended or been aborted, a late error starts no fallback request.
            if(isSpeekComplete)
            {
                return;
            }
            // The fallback passes null for the voice, and only its failure raises onSpeekFail and
            // cancels the speech.
            TTSManager.Instance.GetFlyTTSAudioClip(_speechText, null, OnGetAudio, (string err) => {
                Debug.LogError("SpeekAction::OnGetAudioError:" + err);
                onSpeekFail?.Invoke(err);
                SpeakCancel();
            
            });
        }

        public IEnumerator LoadAudio(string recordPath)
        {
            WWW www = new WWW("file:///" + recordPath); yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                AudioClip clipTemp = www.GetAudioClip();
                OnGetAudio(clipTemp);
            }
            else
            {
                OnGetAudioError(www.error);
            }
        }

        private void DoActionWithoutSpeech()
        {
            PlayAnimation();
        }

        private void OnGetAudio(AudioClip clip)
        {
            if(isSpeekComplete)
            {
                return;
            }
            Debug.Log(" ## Uni Output ## cls:SpeekAction func:OnGetAudio info: On Get Audio !! ");
            _clip = clip;
            _audioPlayer = AudioPlayerManager.Instance.GetCurrentAudioPlayer();
            // Audio plays only when a player exists and the character is shown; otherwise the
            // speech is cancelled.
            if (_audioPlayer != null && CharacterModuleManager.Instance.CurCharacter.BeShown)
            {
                // Listeners get the text and the clip length before playback starts.
                AudioPlayerManager.Instance.OnSpeakStart?.Invoke(_speechText, _clip.length);
                characterObj = CharacterModuleManager.Instance.CurCharacter.CharacterObj;
                _audioPlayer.Play(_clip, SpeekStart, SpeakEnd, SpeakCancel);
            }
            else
            {
                SpeakCancel();
            }
        }

        private void SpeekStart()
        {
            if (animationAction != null)
            {
                // The animation's loop duration is the clip length, so for a 4.2-second clip a
                // looping animation is given 4.2 seconds.
                animationAction.LoopDuration = _clip.length;
            }
            PlayAnimation();
            if (onActionStart != null)
            {
                onActionStart();
            }
            AudioPlayerManager.Instance.SetSpeekState(true);
        }

        private void SpeakEnd()
        {
            SpeekEnd(true);
        }

        private void SpeakCancel()
        {
            SpeekEnd(false);
        }

        private void SpeekEnd(bool isComplete)
        {
            // The first call wins; later end, cancel or abort calls change nothing.
            if (!isSpeekComplete)
            {
                isSpeekComplete = true;
                AudioPlayerManager.Instance.OnSpeakEnd?.Invoke(isComplete);
                Resources.UnloadUnusedAssets(); ;
                // For the character whose URL contains this identifier, speech ending stops the
                // animation and completes the action at once.
                if (CharacterModuleManager.Instance.CurCharacter.Data.Url.Contains("60b10226-6ad4-4c42-87fd-0476426782b8"))
                {
                    StopAnimation();
                    isActionComplete = true;
                }
                else if (CharacterModuleManager.Instance.CurCharacter.DataEx.CharacterPluginType == CharacterPluginEnum.RiggedCharacter)
                {
                    // Rigged characters stop a non-exit animation when speech ends; an exit
                    // animation keeps playing after the online animation is reset, and completion
                    // then waits for it.
                    if (animationAction.AnimType != AnimationUtility.AnimType_Exeunt)
                    {
                        StopAnimation();
                        isActionComplete = true;
                    }
                    else
                    {
                        CharacterModuleManager.Instance.CurCharacter.CharacterAnimOnline.Reset();
                    }
                }
                if (isBubbleAutoHide)
                {
                }
                // A looping animation is stopped when speech ends, because otherwise it would not
                // end on its own.
                if (animationAction != null && CharacterModuleManager.Instance.IsAnimationLoopCurrentCharacter())
                {
                    StopAnimation();
                }
                AudioPlayerManager.Instance.SetSpeekState(false);
            }           
        }

        private void PlayAnimation()
        {
            if (animationAction != null)
            {
                // Subscribe starts the animation coroutine. Disposing it runs
                // animationAction.OnCancel, which requests the idle animation, and normal
                // completion sets isAnimationComplete.
                _playAnimTask = Observable.FromCoroutine(animationAction.DoCoroutine).DoOnCancel(animationAction.OnCancel).DoOnCompleted(() =>
                {
                    isAnimationComplete = true;
                }).Subscribe();
            }
        }

        private void StopAnimation()
        {
            // Does nothing if the animation never started, for example when speech ended before
            // the audio arrived.
            if (_playAnimTask != null)
            {
                _playAnimTask.Dispose();
                animationAction.AbortAction(null);
            }
        }

        private void ActionEnd()
        {

        }

        public void BuildCommand(ref MessageCommand command)
        {
            command.QueueName = StrConfig.CMDQUEUE_InterAction;
            if (!string.IsNullOrEmpty(command.Tag))
            {
                // A tag such as "question:hello" yields the question "hello": the 9-character
                // prefix is cut off, and the speech is marked as a question response.
                if (command.Tag.StartsWith("question:"))
                {
                    question = command.Tag.Substring(9);
                    speakType = SpeakType.QuestionResponse;
                }
            }
        }

        public void AbortAction(object param)
        {
            try
            {
                // Set first, so audio or error callbacks that arrive after the abort are ignored.
                isSpeekComplete = true;
                if (_audioPlayer != null)
                {
                    _audioPlayer.Stop();
                }
                AudioPlayerManager.Instance.SetSpeekState(false);
                CharacterEx character = CharacterModuleManager.Instance.CurCharacter;
                if (character != null)
                {
                    StopAnimation();
                }
            }
            catch (System.Exception e)
            {
                DebugLog.Error("SpeechAction :: AbortAction :: " + e.Message);
            }
        }
    }
}
