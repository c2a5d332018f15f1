// Stands in for an online text-to-speech service (Baidu's speech synthesis), which is not rebuilt: it answers a text with
// a WAV (16 kHz, mono, 16-bit) made from that text, a short voiced tone a character and a pause at spaces and punctuation,
// pitched by the voice asked for. Nothing is recognisable speech; the length and rhythm follow the text.
using System;
using System.IO;
using System.Text;

namespace SpeechService
{
    public static class Synthesizer
    {
        public const int SampleRate = 16000;
        private const int CharMs = 180;
        private const int PauseMs = 120;

        /// <summary>The WAV of the text in the given voice (0 and even voices higher, odd voices lower); an empty text is an error.</summary>
        public static byte[] Synthesize(string text, int voice)
        {
            if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
            {
                throw new ArgumentException("no text to speak");
            }
            double basePitch = voice % 2 == 0 ? 220.0 : 120.0;
            var pcm = new MemoryStream();
            var writer = new BinaryWriter(pcm);
            foreach (char c in text)
            {
                bool pause = char.IsWhiteSpace(c) || char.IsPunctuation(c) || char.IsSymbol(c);
                int samples = SampleRate * (pause ? PauseMs : CharMs) / 1000;
                double pitch = basePitch * (1.0 + (c % 12) / 24.0);
                for (int i = 0; i < samples; i++)
                {
                    double value = 0;
                    if (!pause)
                    {
                        double envelope = Math.Sin(Math.PI * i / samples);
                        value = 0.4 * envelope * Math.Sin(2 * Math.PI * pitch * i / SampleRate);
                    }
                    writer.Write((short)(value * short.MaxValue));
                }
            }
            writer.Flush();
            return Wav(pcm.ToArray());
        }

        private static byte[] Wav(byte[] pcm)
        {
            var wav = new MemoryStream();
            var w = new BinaryWriter(wav);
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(36 + pcm.Length);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            w.Write((short)1);
            w.Write((short)1);
            w.Write(SampleRate);
            w.Write(SampleRate * 2);
            w.Write((short)2);
            w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(pcm.Length);
            w.Write(pcm);
            w.Flush();
            return wav.ToArray();
        }
    }
}
