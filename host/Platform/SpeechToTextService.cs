/*
 * Bridges the terminal's Said event to one pending recognition. GetTextFromSpeech parks a
 * TaskCompletionSource, and Deliver or CancelSpeechToText take it under the lock and complete it.
 * Starting a new request ends the previous one with an empty string. Loudness is raised only
 * around completing the task.
 */
using System;
using System.Threading.Tasks;
using Sollalin.Interfaces;
using TextPlatform;

namespace Sollalin.Host.Platform
{
    /// <summary>
    /// The microphone is the terminal's `say` command: permission is granted, a recognition waits
    /// for the next `say` line, and the voice is loud only while a phrase is delivered.
    /// </summary>
    public class SpeechToTextService : ISpeechToText
    {
        readonly object locker = new object();
        /// <summary>
        /// The waiting recognition, or null when not listening, which is what IsRecording reports.
        /// </summary>
        TaskCompletionSource<string> listening;
        float loudness;

        public SpeechToTextService(Terminal terminal)
        {
            terminal.Said += Deliver;
        }

        void Deliver(string text)
        {
            TaskCompletionSource<string> current;
            // Taking and clearing the pending task in one lock lets a said line reach at most one
            // request.
            lock (locker)
            {
                current = listening;
                listening = null;
            }
            if (current == null)
            {
                Console.WriteLine("microphone: not listening");
                return;
            }
            loudness = 0.8f;
            current.TrySetResult(text);
            loudness = 0f;
        }

        public Task<bool> HandlePermission()
        {
            return Task.FromResult(true);
        }

        public Task<string> GetTextFromSpeech(string language)
        {
            // Continuations run asynchronously, so TrySetResult in Deliver returns at once instead
            // of running the caller's code on the terminal's thread.
            var next = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (locker)
            {
                listening?.TrySetResult(string.Empty);
                listening = next;
            }
            Console.WriteLine("microphone: listening");
            return next.Task;
        }

        public bool IsRecording()
        {
            lock (locker)
                return listening != null;
        }

        public void CancelSpeechToText()
        {
            TaskCompletionSource<string> current;
            lock (locker)
            {
                current = listening;
                listening = null;
            }
            current?.TrySetResult(string.Empty);
        }

        public float GetLoudness()
        {
            return loudness;
        }
    }
}
