/*
 * Keeps one shared sound Player for the launcher's web stream. The static constructor creates it
 * and hooks its buffering events so they write status text to the output. Play starts the stream
 * URL from the launcher settings, and Stop halts it.
 */
using taltaTro.Launcher.NeocronIO;
using taltaTro.Launcher.Settings;
using taltaTro.Hurricane.Media.Sound;

namespace taltaTro.Launcher.WebStream
{
    public static class Stream
    {
        #region Fields

        /// <summary>
        /// Initialize replaces this field with a new Player each time it is called.
        /// </summary>
        public static Player Player;

        #endregion Fields

        #region Properties

        public static bool IsPlaying
        {
            get { return Player.IsPlaying; }
        }
        
        #endregion Properties

        #region Methods

        static Stream()
        {
            Initialize();
        }

        public static void Initialize()
        {
            Player = new Player();
            Player.BufferingStarted +=
                (_, e) => OutputManager.WriteText("Searching for radio frequency...");
            Player.BufferingFinished +=
                (_, e) => OutputManager.WriteText("Frequency found, playing now...");
        }

        public static void Play()
        {            
            // The URL is read from the settings on every call, so a changed setting takes effect
            // on the next Play.
            Player.Play(SettingsManager.LauncherSettings.WebStreamUrl);
        }

        public static void Stop()
        {
            Player.Stop();
        }

        #endregion Methods
    }
}
