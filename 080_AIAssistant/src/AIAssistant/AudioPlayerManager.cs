/*
 * Hands out one AudioPlayer per character through a lazily created singleton.
 * GetCurrentAudioPlayer looks up the current character from CharacterModuleManager and reuses the
 * cached player for it. If there is none, it builds one around the character's AudioSource, adding
 * that component when it is absent. The speaking flag is only state that SetSpeekState sets and
 * IsSpeeking reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AIAssistant
{
    public class AudioPlayerManager 
    {
        private static AudioPlayerManager _instance;
        public static AudioPlayerManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new AudioPlayerManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private AudioPlayerManager()
        {
        }

        private bool _isSpeeking = false;
        public bool IsSpeeking { get { return _isSpeeking; } }
        /// <summary>
        /// Cache keyed by character, so switching back to a character reuses its player and the
        /// timer state inside it.
        /// </summary>
        private Dictionary<CharacterEx, AudioPlayer> _playerSet = new Dictionary<CharacterEx, AudioPlayer>();

        public Action<string, float> OnSpeakStart;
        public Action<bool> OnSpeakEnd;

        public AudioPlayer GetCurrentAudioPlayer()
        {
            AudioPlayer player = null;
            if (CharacterModuleManager.Instance.CurCharacter != null)
            {
                _playerSet.TryGetValue(CharacterModuleManager.Instance.CurCharacter, out player);
                // First request for this character: find or add an AudioSource and cache a new
                // player around it.
                if (player == null)
                {
                    AudioSource source = CharacterModuleManager.Instance.CurCharacter.CharacterObj.GetComponent<AudioSource>();
                    if (source != null)
                    {
                        player = new AudioPlayer(source);
                        _playerSet.Add(CharacterModuleManager.Instance.CurCharacter, player);
                    }
                    else
                    {
                        source = CharacterModuleManager.Instance.CurCharacter.CharacterObj.AddComponent<AudioSource>();
                        player = new AudioPlayer(source);
                        _playerSet.Add(CharacterModuleManager.Instance.CurCharacter, player);
                    }
                    // Set on both found and added sources, so the source does not start its clip
                    // on its own when the object awakes.
                    source.playOnAwake = false;
                }
            }
            // Null when there is no current character.
            return player;
        }

        public void SetSpeekState(bool isSpeeking)
        {
            _isSpeeking = isSpeeking;
        }

        private static object locker = new object();

    }
}
