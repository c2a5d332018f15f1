/*
 * Declares Load, Start, Stop and UnLoad, a bool-returning ProcessVoice, and IsRunning.
 */
namespace AIAssistant
{
    public interface IVoiceProcessor
    {
        bool IsRunning { get; }

        void Load();

        void Start();

        bool ProcessVoice(string voice);

        void Stop();

        void UnLoad();
    }
}
