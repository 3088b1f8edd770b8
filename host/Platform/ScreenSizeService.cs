using System;
using Sollalin.General;
using Sollalin.Interfaces;

namespace Sollalin.Host.Platform
{
    /// <summary>
    /// The screen is the terminal: its columns and rows, 80 by 24 when there is no terminal.
    /// </summary>
    public class ScreenSizeService : IScreenSizeHandling
    {
        public ScreenSize GetScreenSize()
        {
            if (Console.IsOutputRedirected)
                return new ScreenSize { Width = 80, Height = 24 };
            return new ScreenSize { Width = Console.WindowWidth, Height = Console.WindowHeight };
        }
    }
}
