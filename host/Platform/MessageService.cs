/*
 * Short and long alerts print the same prefixed line to standard output, so the two lengths look
 * identical here.
 */
using System;
using Sollalin.Interfaces;

namespace Sollalin.Host.Platform
{
    /// <summary>
    /// Toasts are terminal lines.
    /// </summary>
    public class MessageService : IMessage
    {
        public void ShortAlert(string message)
        {
            Console.WriteLine("toast: " + message);
        }

        public void LongAlert(string message)
        {
            Console.WriteLine("toast: " + message);
        }
    }
}
