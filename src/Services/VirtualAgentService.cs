/*
 * Singleton combining speech input and output. Permission, recording state, loudness, and starting
 * or cancelling recognition all go to the platform ISpeechToText, resolved from DependencyService
 * when the instance is created. Speech output goes through Xamarin.Essentials TextToSpeech.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Sollalin.Interfaces;
using Sollalin.General;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Sollalin.Services;
namespace Sollalin.Services
{
    public class VirtualAgentService : Singleton<VirtualAgentService>
    {
        ISpeechToText speechToText;

        public VirtualAgentService()
        {
            speechToText = DependencyService.Get<ISpeechToText>();
        }

        public Task<bool> HandlePermission()
        {
            return speechToText.HandlePermission();
        }

        /// <summary>
        /// A null language is passed on unchanged for the platform implementation to handle.
        /// </summary>
        public Task<string> StartSpeechToText(string language = null)
        {
            return speechToText.GetTextFromSpeech(language);
        }

        public bool IsRecording()
        {
            return speechToText.IsRecording();
        }

        public void StopSpeechToText()
        {
            speechToText.CancelSpeechToText();
        }

        public float GetUserLoudness()
        {
            return speechToText.GetLoudness();
        }

        public async Task TextToSpeech(string text, CancellationToken cancellationToken = default)
        {
            // This overload has no catch, so any exception from SpeakAsync reaches the caller.
            await Xamarin.Essentials.TextToSpeech.SpeakAsync(text, cancellationToken);
        }

        public async Task TextToSpeech(string text, SpeechOptions speechOptions, CancellationToken cancellationToken = default)
        {
            // Any exception is logged to App Center and not rethrown, so the caller sees the task
            // finish normally.
            try
            {
                await Xamarin.Essentials.TextToSpeech.SpeakAsync(text, speechOptions, cancellationToken);
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
            }
        }
    }
}
