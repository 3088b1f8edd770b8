/*
 * Runs a spoken conversation with a virtual agent by alternating two turns. The agent turn posts
 * the user's words, parses the JSON reply and speaks each text item. The user turn listens through
 * speech-to-text while the microphone is on. SetVariables secures microphone permission, then
 * opens with an agent turn, and each turn hands off to the other when it ends. Every turn captures
 * the session's CancellationTokenSource and stops once Cancel fires it. The listening and
 * agentSpeaking flags keep two polling loops running that size the sound-wave animation.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sollalin.CustomControls;
using Sollalin.Models;
using Sollalin.Resources;
using Sollalin.Services;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sollalin.ViewModels
{
    public class VoiceViewModel : ViewModel
    {
        private SoundWaveControl soundWaveControl;
        /// <summary>
        /// Ceiling for the wave multiplier: the agent turn holds it steady, and the user turn
        /// scales it by measured loudness, so a loudness of 0.5 gives 0.3.
        /// </summary>
        private readonly float maxWavesSize = 0.6f;
        private bool agentSpeaking = true;
        private bool startingViewModel = false;
        private bool listening = false;
        private bool micIsOn = false;
        /// <summary>
        /// Checked after recognition and by MicrophoneToggle, so listening starts or resumes only
        /// during the user's turn.
        /// </summary>
        private AgentPhase currentPhase;
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Static and built once, so every instance speaks with the locale chosen on the first
        /// call.
        /// </summary>
        private static SpeechOptions settings;
        private static string helpText = null;

        public void GoBack()
            => Singleton<NavigationService>.Current.GoBack();

        private static async Task CreateTextToSpeechSettings()
        {
            if (settings != null) return;

            Locale local = null;
            var list = await TextToSpeech.GetLocalesAsync();
            if (list != null)
            {
                // Takes a locale that matches the full language resource, the language code, or
                // the code's first two letters as a prefix. With no match it takes the first
                // available locale, and with no list the locale stays null.
                local = list.FirstOrDefault(l => l.Language == AppResources.Language || l.Language == AppResources.LanguageCode || l.Language.StartsWith(AppResources.LanguageCode.Substring(0, 2)));
                if (local == null)
                {
                    local = list.FirstOrDefault();
                }
            }

            settings = new SpeechOptions()
            {
                Locale = local
            };
        }


        /// <summary>
        /// Guarded by startingViewModel so a second call while this one is still running returns at
        /// once; the flag is released one second after startup, or after a start that Cancel stopped.
        /// </summary>
        public async void SetVariables(Page page, SoundWaveControl soundWaveControl, bool isOn)
        {
            if (startingViewModel) return;
            IsLoading = false;
            // Var de controle para nao chamar outra vez enquanto executa
            startingViewModel = true;

            this.soundWaveControl = soundWaveControl;
            // Valida se tem as permissoes de microfone
            var permissionOk = false;
            var responseTryAgain = false;
            // Permission is requested again each time the user chooses to retry in the error
            // dialog; declining leaves the page.
            do
            {
                permissionOk = await Singleton<VirtualAgentService>.Current.HandlePermission();
                if (!permissionOk)
                {
                    responseTryAgain = await Singleton<MessagesService>.Current.ShowErrorDialogAsync(AppResources.ErrorAudioPermission, page);
                }
            } while (!permissionOk && responseTryAgain == true);
            if (!permissionOk && !responseTryAgain)
            {
                Singleton<NavigationService>.Current.GoBack();
                return;
            }

            // Each session gets a new source, and turns from an earlier session keep checking the
            // one they captured.
            cancellationTokenSource = new CancellationTokenSource();

            // Valores default de pitch e velocidade da voz
            await CreateTextToSpeechSettings();
            // A Cancel that arrives while the speech settings load stops startup here, before any
            // animation or turn begins.
            if (cancellationTokenSource != null && cancellationTokenSource.IsCancellationRequested)
            {
                ResetStartingViewModelVar();
                return;
            }

            // Executa a animacao inicial durante o loading
            this.soundWaveControl.StartAnimationWaves(0f);
            ResetStartingViewModelVar();
            micIsOn = isOn;
            // Inicia a fase dos agentes
            StartAgentPhase(string.Empty);
        }

        /// <summary>
        /// Cancels the token that every turn checks before going on, and clearing both flags ends
        /// the wave loops on their next 100 ms tick.
        /// </summary>
        public void Cancel()
        {
            cancellationTokenSource?.Cancel();
            StopSpeech();
            listening = false;
            agentSpeaking = false;
        }

        /// <summary>
        /// Runs without being awaited, so callers go on at once and the guard drops one second
        /// later.
        /// </summary>
        private async void ResetStartingViewModelVar()
        {
            await Task.Delay(1000);
            startingViewModel = false;
        }

        private void StartUserPhase()
        {
            currentPhase = AgentPhase.UserSpeaking;

            // With the mic off the turn just waits; MicrophoneToggle starts listening if the mic
            // is switched on during this phase.
            if (micIsOn)
            {
                StartSpeech();
            }
        }

        private async void StartSpeech()
        {
            listening = true;
            // This turn keeps the token source of its own session, which a later session replaces.
            var sessionTokenSource = cancellationTokenSource;
            // The user wave loop runs only while listening is true, so it has to start after the
            // flag is set.
            UpdateAmplitudeUser();
            string voiceResult;
            do
            {
                voiceResult = await Singleton<VirtualAgentService>.Current.StartSpeechToText(AppResources.LanguageCode);
                // Empty results are retried while the mic stays on; a cancelled session returns
                // without handing off.
                if (sessionTokenSource != null && sessionTokenSource.IsCancellationRequested) return;
            } while (string.IsNullOrEmpty(voiceResult) && micIsOn);
            
            // Drops a result that arrives after the phase has changed, and an empty result (mic
            // switched off) ends the turn without calling the agent.
            if (currentPhase == AgentPhase.UserSpeaking && !string.IsNullOrEmpty(voiceResult))
            {
                StartAgentPhase(voiceResult);
            }
        }

        //Inicia pegando a resposta vinda do serviço e faz o parse do JSON
        private async void StartAgentPhase(string userSpeech)
        {
            currentPhase = AgentPhase.AgentSpeaking;
            // This turn keeps the token source of its own session, which a later session replaces.
            var sessionTokenSource = cancellationTokenSource;

            IsLoading = true;
            var response = await Singleton<DataService>.Current.PostMessageToVirtualAgent(userSpeech, sessionTokenSource.Token);
            IsLoading = false;
            if (sessionTokenSource != null && sessionTokenSource.IsCancellationRequested) return;

            // With no response at all, nothing is spoken and the turn goes straight back to the
            // user.
            if (response == null)
            {
                StartUserPhase();
                return;
            }

            VirtualAgentResponse vAResponse;
            try
            {
                vAResponse = JsonConvert.DeserializeObject<VirtualAgentResponse>(response.JSON);
            }
            catch (System.Exception e)
            {
                Crashes.TrackError(e);
                vAResponse = null;
            }

            string[] botSpeech;
            // A service error is spoken as is. Otherwise each generic item's text is spoken in
            // order, so items with texts A and B give two entries. A reply that won't parse, has
            // no items, or has no text in its first item is replaced by the repeat prompt.
            if (string.IsNullOrEmpty(response.error))
            {
                if (vAResponse == null || vAResponse.output == null || vAResponse.output.generic == null || vAResponse.output.generic.Count == 0 || string.IsNullOrEmpty(vAResponse.output.generic[0].text))
                {
                    botSpeech = new string[] { AppResources.BotRepeatMessage };
                }
                else
                {
                    botSpeech = new string[vAResponse.output.generic.Count];
                    for (int i = 0; i < botSpeech.Length; i++)
                    {
                        botSpeech[i] = vAResponse.output.generic[i].text;
                    }
                }
            }
            else
            {
                botSpeech = new string[] { response.error };
            }
           
            // Inicia o speech do botSpeech e após executar chama o listening do  usuário
            currentPhase = AgentPhase.AgentSpeaking;

            // Ends recognition and clears listening, which stops the user wave loop before the
            // agent loop takes over the animation.
            StopSpeech();
            // Valores default de pitch e velocidade da voz
            await CreateTextToSpeechSettings();
            if (sessionTokenSource != null && sessionTokenSource.IsCancellationRequested) return;

            agentSpeaking = true;
            UpdateAmplitudeAgent();
            if (botSpeech != null)
            {
                foreach (var item in botSpeech)
                {
                    // Empty items past the first are skipped, and each item is awaited so that the
                    // texts play one after another.
                    if (!string.IsNullOrEmpty(item))
                    {
                        await Singleton<VirtualAgentService>.Current.TextToSpeech(item, settings, sessionTokenSource.Token);
                    }
                }
            }
            agentSpeaking = false;
            // A cancellation during speech ends the session here instead of opening the user's
            // turn.
            if (sessionTokenSource != null && sessionTokenSource.IsCancellationRequested) return;

            StartUserPhase();
        }

        //Animacao ondas usuario
        private async void UpdateAmplitudeUser()
        {
            while (listening)
            {
                var amplitude = Singleton<VirtualAgentService>.Current.GetUserLoudness();
                soundWaveControl.SetMultiplier(maxWavesSize * amplitude);
                await Task.Delay(100);
            }
            // The multiplier is zeroed only when the agent isn't speaking, so the agent loop's
            // setting survives the hand-off.
            if (!agentSpeaking)
            {
                soundWaveControl.SetMultiplier(0f);
            }
        }

        //Animacao ondas bot
        private async void UpdateAmplitudeAgent()
        {
            while (agentSpeaking)
            {
                soundWaveControl.SetMultiplier(maxWavesSize);
                await Task.Delay(100);
            }
            // Zeroed only when the user isn't being heard, for the same hand-off reason as the
            // user loop.
            if (!listening)
            {
                soundWaveControl.SetMultiplier(0f);
            }
        }

        private void StopSpeech()
        {
            Singleton<VirtualAgentService>.Current.StopSpeechToText();
            listening = false;
        }

        //Evento da estalacao do switch de mic
        public void MicrophoneToggle(bool on)
        {
            // The flag is stored in any phase, and switching it off also ends the retry loop in
            // StartSpeech.
            micIsOn = on;

            if (currentPhase == AgentPhase.UserSpeaking)
            {
                if (micIsOn)
                {
                    StartSpeech();
                }
                else
                {
                    StopSpeech();
                }
            }
        }

        /// <summary>
        /// Caches the help text for the process lifetime after the first non-empty fetch; a null or
        /// empty result is fetched again on the next call.
        /// </summary>
        public static async Task<string> GetHelpDeskText()
        {
            if (string.IsNullOrEmpty(helpText))
            {
                helpText = (await Singleton<DataService>.Current.GetHelpDesk())?.help;
            }

            return helpText;
        }
    }
}
