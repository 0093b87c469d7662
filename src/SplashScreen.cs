using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GameSnake
{
    /// <summary>
    /// Shows FormSplashScreen on a thread of its own with its own message loop, so it stays drawn
    /// while the main thread builds the game.
    /// </summary>
    static class SplashScreen
    {
        private static FormSplashScreen? splash;
        private static readonly Stopwatch shownFor = new();
        private static int minShowMS;

        /// <summary>
        /// Returns once the splash is on screen; it stays at least minShowMS milliseconds.
        /// </summary>
        public static void Create(int minShowMS)
        {
            SplashScreen.minShowMS = minShowMS;
            using var shown = new ManualResetEventSlim(false);
            var thread = new Thread(() =>
            {
                splash = new FormSplashScreen();
                splash.Shown += (s, e) => { shownFor.Restart(); shown.Set(); };
                Application.Run(splash);
            });
            thread.SetApartmentState(ApartmentState.STA);
            // фоновая нить не держит процесс, если окно игры так и не показалось
            thread.IsBackground = true;
            thread.Start();
            shown.Wait();
        }

        /// <summary>
        /// Closes the splash when the form is first shown, but not before minShowMS has passed, and
        /// then activates the form so the keys reach it.
        /// </summary>
        public static void RemoveOnShow(Form form)
        {
            form.Shown += (s, e) =>
            {
                // TopMost needs a window manager; without one the new form would cover the splash.
                splash?.BeginInvoke(new Action(splash.BringToFront));
                var rest = Math.Max(0, minShowMS - (int)shownFor.ElapsedMilliseconds);
                Task.Delay(rest).ContinueWith(_ =>
                {
                    splash?.Invoke(new Action(splash.Close));
                    splash = null;
                    form.BeginInvoke(new Action(form.Activate));
                });
            };
        }
    }
}
