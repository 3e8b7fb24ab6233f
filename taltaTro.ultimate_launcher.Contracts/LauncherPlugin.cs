/*
 * Base class for launcher plugins. The constructor subscribes to the host's four events, and each
 * private handler forwards the data to the matching protected event inside TryAction, so an
 * exception from a derived handler is discarded instead of reaching the host. A derived class sets
 * View and MetaData and implements Start and Stop. It plays embedded sounds by calling
 * ExtractResource and then PlaySound with the same file name, both resolved against a per-instance
 * temp folder, and Shutdown detaches from the host.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using taltaTro.Hurricane.Games.Neocron.NCON;
using taltaTro.Hurricane.Games.Neocron.Parser;
using taltaTro.Hurricane.Media.Sound;

namespace taltaTro.ultimate_launcher.Contracts
{
    #region Class Launcher Plugin

    public abstract class LauncherPlugin
    {
        #region Delegates

        protected delegate void NeocronPreparesForStart(NeocronStartOptions neocronStartOptions);
        protected delegate void NeocronTextInput(ConsoleLogItem consoleLogItem);
        protected delegate void CharacterInformationChanges(CharacterInformation characterInformation);
        protected delegate void CharacterDamage(CharacterDamageInformation characterDamageInformation);
        protected delegate void ExternalDamage(ExternalDamageInformation externalDamageInformation);

        #endregion

        #region Events

        protected event NeocronPreparesForStart OnNeocronPreparation;
        protected event NeocronTextInput OnNeocronConsoleHasChanged;
        protected event CharacterInformationChanges OnCharacterInformationChange;
        protected event CharacterDamage OnCharacterDamageInformationReceived;
        protected event ExternalDamage OnExternalDamageInformationReceived;

        #endregion

        #region Fields

        private readonly HostCommunication _hostCommunication;
        private string _tempPath;

        #endregion

        #region Constructor

        /// <summary>
        /// A null host ends construction early, leaving LauncherSettings, the host field and the
        /// temp path null, with no subscriptions made. Print, SetColor and Shutdown read the host
        /// field, which is then null.
        /// </summary>
        protected LauncherPlugin(HostCommunication hostCommunication)
        {
            if (hostCommunication == null)
                return;

            // Settings
            LauncherSettings = hostCommunication.Settings;

            // Host communication
            _hostCommunication = hostCommunication;

            // Temp path
            PrepareTempPath();

            // Events from host
            _hostCommunication.OnNeocronConsoleHasChanged += OnHostCommunicationOnOnNeocronConsoleHasChanged;
            _hostCommunication.OnCharacterDamageInformationReceived += OnHostCommunicationOnOnCharacterDamageInformationReceived;
            _hostCommunication.OnCharacterInformationChange += OnHostCommunicationOnOnCharacterInformationChange;
            _hostCommunication.OnExternalDamageInformationReceived += OnHostCommunicationOnOnExternalDamageInformationReceived;
        }

        /// <summary>
        /// Every forwarding handler has this shape: TryAction runs the body, so a throwing
        /// subscriber on the protected event is silenced and the host's remaining handlers still
        /// run.
        /// </summary>
        private void OnHostCommunicationOnOnExternalDamageInformationReceived(ExternalDamageInformation externalDamageInformation)
        {
            TryAction(() =>
            {
                if (OnExternalDamageInformationReceived != null)
                {
                    OnExternalDamageInformationReceived(externalDamageInformation);
                }
            });
        }

        private void OnHostCommunicationOnOnCharacterInformationChange(CharacterInformation characterInformation)
        {
            TryAction(() =>
            {
                if (OnCharacterInformationChange != null)
                {
                    OnCharacterInformationChange(characterInformation);
                }
                // Assigned after subscribers run, so inside OnCharacterInformationChange the
                // property still holds the previous value. If a subscriber throws, TryAction
                // leaves the lambda before this line and the cache keeps the old value.
                CharacterInformation = characterInformation;
            });
        }

        private void OnHostCommunicationOnOnCharacterDamageInformationReceived(CharacterDamageInformation characterDamageInformation)
        {
            TryAction(() =>
            {
                if (OnCharacterDamageInformationReceived != null)
                {
                    OnCharacterDamageInformationReceived(characterDamageInformation);
                }
            });
        }

        private void OnHostCommunicationOnOnNeocronConsoleHasChanged(ConsoleLogItem consoleLogItem)
        {
            TryAction(() =>
            {
                if (OnNeocronConsoleHasChanged != null)
                {
                    OnNeocronConsoleHasChanged(consoleLogItem);
                }
            });
        }

        #endregion

        #region Private Static Methods

        private void PrepareTempPath()
        {
            // The folder is <entry assembly directory>/temp/<new GUID>, and a fresh GUID is made
            // on every construction, so each plugin instance gets its own folder.
            _tempPath = Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetEntryAssembly().CodeBase).LocalPath), "temp/" + Guid.NewGuid());

            // A failed creation is ignored, leaving _tempPath pointing at a folder that may not
            // exist. File.WriteAllBytes in ExtractResource would then throw
            // DirectoryNotFoundException.
            try
            {
                if (Directory.Exists(_tempPath) == false)
                    Directory.CreateDirectory(_tempPath);
            }
            catch (Exception)
            {
            }
        }

        private static void TryAction(Action action)
        {
            try
            {
                action();
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Properties

        public FrameworkElement View { get; protected set; }
        public LauncherPluginMetaData MetaData { get; protected set; }
        protected LauncherSettings LauncherSettings { get; private set; }

        #endregion

        #region Public (Event) Handler

        /// <summary>
        /// Removes the four subscriptions made in the constructor, so the host stops calling this
        /// instance and drops its delegate references to it. It does not call Stop, and it returns
        /// true.
        /// </summary>
        public bool Shutdown()
        {
            _hostCommunication.OnNeocronConsoleHasChanged -= OnHostCommunicationOnOnNeocronConsoleHasChanged;
            _hostCommunication.OnCharacterDamageInformationReceived -= OnHostCommunicationOnOnCharacterDamageInformationReceived;
            _hostCommunication.OnCharacterInformationChange -= OnHostCommunicationOnOnCharacterInformationChange;
            _hostCommunication.OnExternalDamageInformationReceived -= OnHostCommunicationOnOnExternalDamageInformationReceived;
            return true;
        }

        /// <summary>
        /// Raises OnNeocronPreparation with the caller's options object, so changes handlers make,
        /// such as setting AbortNeocronStart, are visible to the caller afterward. Returns false
        /// only when a handler throws, and true when none is attached.
        /// </summary>
        public bool NeocronStartPreparation(NeocronStartOptions neocronStartOptions)
        {
            try
            {
                if (OnNeocronPreparation != null)
                {
                    OnNeocronPreparation(neocronStartOptions);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public abstract bool Start();

        public abstract bool Stop();

        #endregion

        #region Protected properties

        protected CharacterInformation CharacterInformation { get; private set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Print and SetColor do nothing when the host has no game interface.
        /// </summary>
        protected void Print(string text)
        {
            if (_hostCommunication.NeocronInterface == null)
                return;

            _hostCommunication.NeocronInterface.SendTextMessage(text);
        }

        protected void SetColor(System.Drawing.Color color)
        {
            if (_hostCommunication.NeocronInterface == null)
                return;

            _hostCommunication.NeocronInterface.SendTextColor(color);
        }

        protected void ExtractResource(string fileName)
        {
            // Matching is a case-insensitive substring test over the derived plugin's own assembly
            // resources. For example, "hit.wav" matches both "Sounds.hit.wav" and
            // "Sounds.bighit.wav"; both are written to temp/<guid>/hit.wav, and the later one in
            // manifest order overwrites the first.
            foreach (var resourceName in GetType().Assembly.GetManifestResourceNames())
            {
                if (resourceName.ToLower().Contains(fileName.ToLower()))
                {
                    using (var resourceStream = GetType().Assembly.GetManifestResourceStream(resourceName))
                    {
                        var bytes = new byte[resourceStream.Length];
                        resourceStream.Read(bytes, 0, bytes.Length);
                        var targetDirectory = Path.Combine(_tempPath, fileName);
                        File.WriteAllBytes(targetDirectory, bytes);
                    }
                }
            }
        }

        /// <summary>
        /// The URI points into the temp folder, so ExtractResource must first have written the file
        /// under the same name. A new Player is created on every call.
        /// </summary>
        protected void PlaySound(string soundFile)
        {
            var soundUri = new Uri(Path.Combine(_tempPath, soundFile)).ToString();
            var sound = new Player();
            sound.Play(soundUri);
        }
        #endregion
    }

    #endregion
}
