/*
 * Records microphone clips into a list, each tagged with the time the caller passes in, always
 * using the first listed device. StartRecord and EndRecord pair up through _device, and Release
 * destroys every stored clip and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EltaTix {
    public class MicrophoneRecorder {
        public class AudioInfo {
            public float startTime;
            public AudioClip clip;
        }

        private List<AudioInfo> _recordInfo = new List<AudioInfo>();
        public List<AudioInfo> RecordAudio { get { return _recordInfo; } }

        private string _device = string.Empty;

        /// <summary>
        /// Returns false when there is no device or the first device is already recording, so a
        /// second start before EndRecord adds nothing.
        /// </summary>
        public bool StartRecord(float recordTimeAt) {
            if (Microphone.devices.Length > 0) {
                //先检查麦克风是否还在录制
                if (Microphone.IsRecording(Microphone.devices[0]) == false) {
                    _device = Microphone.devices[0];
                    // Looping 10-second buffer at 44100 Hz: audio past ten seconds wraps over the
                    // start of the clip.
                    AudioClip clip = Microphone.Start(_device, true, 10, 44100);
                    _recordInfo.Add(new AudioInfo() {
                        startTime = recordTimeAt,
                        clip = clip,
                    });
                    return true;
                }
            }
            return false;
        }

        public void EndRecord() {
            if (!string.IsNullOrEmpty(_device)) {
                if (Microphone.IsRecording(_device)) {
                    Microphone.End(_device);
                    // Clearing _device makes a repeated EndRecord do nothing.
                    _device = string.Empty;
                }
            }
        }

        public void Release() {
            for (int i = 0; i < _recordInfo.Count; i++) {
                if(_recordInfo[i].clip != null) {
                    GameObject.Destroy(_recordInfo[i].clip);
                }
            }
            _recordInfo.Clear();
            SylaTec.AssetUnloadHelper.UnloadUnusedAssets();
        }
    }
}
