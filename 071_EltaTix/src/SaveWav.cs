using System;
using System.IO;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// Writes an audio clip as a 16-bit PCM WAV file (the recorded microphone clips DlgExportMovie
    /// hands to FFmpeg), making the folder when needed.
    /// </summary>
    public class SaveWav
    {
        public bool Save(string filePath, AudioClip clip)
        {
            if (string.IsNullOrEmpty(filePath) || clip == null)
            {
                return false;
            }
            int channels = Math.Max(clip.channels, 1);
            float[] samples = new float[clip.samples * channels];
            clip.GetData(samples, 0);

            string folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            using (BinaryWriter writer = new BinaryWriter(File.Create(filePath)))
            {
                int dataBytes = samples.Length * 2;
                writer.Write(new[] { 'R', 'I', 'F', 'F' });
                writer.Write(36 + dataBytes);
                writer.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
                writer.Write(16);                                 // fmt chunk size
                writer.Write((short)1);                           // PCM
                writer.Write((short)channels);
                writer.Write(clip.frequency);
                writer.Write(clip.frequency * channels * 2);      // bytes a second
                writer.Write((short)(channels * 2));              // bytes a frame
                writer.Write((short)16);                          // bits a sample
                writer.Write(new[] { 'd', 'a', 't', 'a' });
                writer.Write(dataBytes);
                foreach (float sample in samples)
                {
                    writer.Write((short)(Mathf.Clamp(sample, -1f, 1f) * short.MaxValue));
                }
            }
            return true;
        }
    }
}
