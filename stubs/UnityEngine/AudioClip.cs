// Stands in for Unity's UnityEngine.AudioClip: a sound's length, read from a WAV, Ogg Vorbis or MP3 file's headers; it is
// never played.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int _samples;
        private int _frequency;
        private int _channels = 1;
        private float[] _data;

        public int samples { get { return _samples; } }
        public int frequency { get { return _frequency; } }
        public int channels { get { return _channels; } }

        public float length { get { return _frequency > 0 ? (float)_samples / _frequency : 0f; } }

        /// <summary>Fills a streamed clip's next samples (never called here: nothing is played).</summary>
        public delegate void PCMReaderCallback(float[] data);

        /// <summary>An empty clip of the given length in samples a channel, at the given rate.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback)
        {
            return new AudioClip { name = name, _samples = lengthSamples, _frequency = frequency, _channels = channels };
        }

        /// <summary>Keeps the samples (channels interleaved) from offsetSamples on; nothing plays them.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null || offsetSamples < 0)
            {
                return false;
            }
            if (_data == null || _data.Length < offsetSamples + data.Length)
            {
                Array.Resize(ref _data, offsetSamples + data.Length);
            }
            Array.Copy(data, 0, _data, offsetSamples, data.Length);
            return true;
        }

        /// <summary>The samples (channels interleaved) from offsetSamples on, as SetData kept them; silence where none were set.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null || offsetSamples < 0)
            {
                return false;
            }
            Array.Clear(data, 0, data.Length);
            if (_data != null && offsetSamples < _data.Length)
            {
                Array.Copy(_data, offsetSamples, data, 0, Math.Min(data.Length, _data.Length - offsetSamples));
            }
            return true;
        }

        /// <summary>The clip a downloaded file holds, named after it; an unreadable file gives an empty clip.</summary>
        internal static AudioClip FromBytes(byte[] data, string name)
        {
            AudioClip clip = new AudioClip();
            clip.name = name ?? "";
            if (data != null)
            {
                try
                {
                    if (Tag(data, 0, "RIFF") && Tag(data, 8, "WAVE"))
                    {
                        clip.ReadWav(data);
                    }
                    else if (Tag(data, 0, "OggS"))
                    {
                        clip.ReadOgg(data);
                    }
                    else
                    {
                        clip.ReadMp3(data);
                    }
                }
                catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException)
                {
                    // A truncated file: whatever its headers gave so far stands.
                }
            }
            return clip;
        }

        private void ReadWav(byte[] d)
        {
            int bytesPerFrame = 0;
            for (int pos = 12; pos + 8 <= d.Length; )
            {
                int size = BitConverter.ToInt32(d, pos + 4);
                if (Tag(d, pos, "fmt "))
                {
                    _channels = BitConverter.ToInt16(d, pos + 10);
                    _frequency = BitConverter.ToInt32(d, pos + 12);
                    bytesPerFrame = BitConverter.ToInt16(d, pos + 20);
                }
                else if (Tag(d, pos, "data") && bytesPerFrame > 0)
                {
                    _samples = Math.Min(size, d.Length - pos - 8) / bytesPerFrame;
                    return;
                }
                pos += 8 + size + (size & 1);
            }
        }

        /// <summary>Channels and rate from the Vorbis identification header; the sample count is the last page's granule position.</summary>
        private void ReadOgg(byte[] d)
        {
            int id = IndexOf(d, "\u0001vorbis");
            if (id < 0)
            {
                return;
            }
            _frequency = BitConverter.ToInt32(d, id + 12);
            for (int pos = d.Length - 27; pos >= 0; pos--)
            {
                if (Tag(d, pos, "OggS"))
                {
                    _samples = (int)BitConverter.ToInt64(d, pos + 6);
                    return;
                }
            }
        }

        private static readonly int[] Mp3Rates = { 44100, 48000, 32000 };
        private static readonly int[] Mp3Kbps = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };

        /// <summary>Format from the first MPEG-1 Layer III frame header; the length is the audio's size over its bit rate.</summary>
        private void ReadMp3(byte[] d)
        {
            int pos = 0;
            if (Tag(d, 0, "ID3"))
            {
                pos = 10 + ((d[6] & 0x7f) << 21 | (d[7] & 0x7f) << 14 | (d[8] & 0x7f) << 7 | (d[9] & 0x7f));
            }
            for (; pos + 4 <= d.Length; pos++)
            {
                if (d[pos] == 0xFF && (d[pos + 1] & 0xFE) == 0xFA)
                {
                    int kbps = (d[pos + 2] >> 4) < Mp3Kbps.Length ? Mp3Kbps[d[pos + 2] >> 4] : 0;
                    int rate = ((d[pos + 2] >> 2) & 3) < 3 ? Mp3Rates[(d[pos + 2] >> 2) & 3] : 0;
                    if (kbps > 0 && rate > 0)
                    {
                        _frequency = rate;
                        _samples = (int)((d.Length - pos) * 8L * rate / (kbps * 1000L));
                        return;
                    }
                }
            }
        }

        private static bool Tag(byte[] d, int pos, string tag)
        {
            if (pos < 0 || pos + tag.Length > d.Length)
            {
                return false;
            }
            for (int k = 0; k < tag.Length; k++)
            {
                if (d[pos + k] != tag[k])
                {
                    return false;
                }
            }
            return true;
        }

        private static int IndexOf(byte[] d, string tag)
        {
            for (int i = 0; i + tag.Length <= d.Length; i++)
            {
                if (Tag(d, i, tag))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
