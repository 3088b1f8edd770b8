using System.Threading.Tasks;

namespace Sollalin.Interfaces
{
    /// <summary>
    /// The platform's microphone and speech recognition.
    /// </summary>
    public interface ISpeechToText
    {
        Task<bool> HandlePermission();
        Task<string> GetTextFromSpeech(string language);
        bool IsRecording();
        void CancelSpeechToText();
        float GetLoudness();
    }
}
