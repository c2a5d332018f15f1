using System;
using System.IO;
using NLayer;
using UnityEngine;

namespace HelpTools
{
    /// <summary>
    /// Audio helpers of the AI presenter: an MP3 file's bytes decoded (by NLayer) into an AudioClip.
    /// </summary>
    public static class AudioHelper
    {
        /// <summary>The clip the MP3 data holds, or null after onError when it cannot be decoded.</summary>
        public static AudioClip FromMp3Data(byte[] data, Action<string> onError)
        {
            try
            {
                using (var mpeg = new MpegFile(new MemoryStream(data)))
                {
                    var samples = new System.Collections.Generic.List<float>();
                    float[] buffer = new float[mpeg.SampleRate * mpeg.Channels];
                    int read;
                    while ((read = mpeg.ReadSamples(buffer, 0, buffer.Length)) > 0)
                    {
                        for (int i = 0; i < read; i++)
                        {
                            samples.Add(buffer[i]);
                        }
                    }
                    if (samples.Count == 0)
                    {
                        onError?.Invoke("no audio in the MP3 data");
                        return null;
                    }
                    AudioClip clip = AudioClip.Create("mp3", samples.Count / mpeg.Channels, mpeg.Channels, mpeg.SampleRate, false, null);
                    clip.SetData(samples.ToArray(), 0);
                    return clip;
                }
            }
            catch (Exception e)
            {
                onError?.Invoke(e.Message);
                return null;
            }
        }
    }
}
