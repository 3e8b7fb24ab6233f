/*
 * Keeps two log parsers over the Neocron logs folder, one bound to the current character and one
 * for external damage, and forwards their update events to the plugin host. The static constructor
 * builds both parsers once. ChangeCharacter, which OutputManager calls whenever the detected
 * character changes, rebuilds them if that first attempt left them null, then rebinds the
 * character parser and re-subscribes the handlers. Failures in either step are logged as warnings
 * and swallowed, so callers never get an exception from here.
 */
using System;
using System.IO;
using log4net;
using taltaTro.Hurricane.Games.Neocron.Parser;
using taltaTro.Launcher.PluginManagement;
using taltaTro.Launcher.Settings;

namespace taltaTro.Launcher.NeocronIO
{
    public static class DamageSystemManager
    {
        private static readonly ILog Logger;
        /// <summary>
        /// Gets the CharacterDamageLogger instance
        /// </summary>
        public static CharacterDamageLogParser CharacterDamageParser { get; private set; }

        /// <summary>
        /// Gets the ExternalDamageParser instance
        /// </summary>
        public static DamageLogParser ExternalDamageParser { get; private set; }

        #region Constructor

        static DamageSystemManager()
        {
            Logger = LogManager.GetLogger(typeof(DamageSystemManager));
            // Runs on first access to the class; if it fails, both parsers stay null until
            // ChangeCharacter retries.
            Initialize();
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes the CharacterDamageLogger and ExternalDamageParser
        /// </summary>
        private static void Initialize()
        {
            try
            {
                Logger.Debug("Initializing DamageSystem...");
                string logs = Path.Combine(SettingsManager.LauncherSettings.NeocronPath, "logs");
                // Reads OutputManager.CharacterInformation.Name, which is null until
                // OutputManager's timer has seen a character. OutputManager assigns it just before
                // calling ChangeCharacter, so a first access from there finds a name.
                CharacterDamageParser = new CharacterDamageLogParser(OutputManager.CharacterInformation.Name, logs);
                ExternalDamageParser = new DamageLogParser(logs);
                Logger.Debug("Initializing DamageSystem... DONE");
            }
            catch (Exception exc)
            {
                Logger.Warn("Initializing DamageSystem... FAILED -> ", exc);
                return;
            }
        }

        #endregion

        #region Character change

        /// <summary>
        /// Changes the character
        /// </summary>
        /// <param name="characterName"></param>
        public static void ChangeCharacter(String characterName)
        {
            try
            {
                Logger.Debug("(Re)Initializing DamageSystem for character '" + characterName + "'...");

                // Retries a failed static initialization; if it fails again the parser is still
                // null, the next line throws and the catch below logs it.
                if (CharacterDamageParser == null)
                {
                    Initialize();
                }

                // Removing the handlers before adding them keeps exactly one subscription per
                // handler, however often the character changes.
                CharacterDamageParser.OnCharDamageLogUpdate -= CharacterDamageParser_OnCharDamageLogUpdate;
                ExternalDamageParser.OnDamageLogUpdate -= ExternalDamageParser_OnDamageLogUpdate;
                CharacterDamageParser.ChangeCharacter(characterName);
                CharacterDamageParser.OnCharDamageLogUpdate += CharacterDamageParser_OnCharDamageLogUpdate;
                ExternalDamageParser.OnDamageLogUpdate += ExternalDamageParser_OnDamageLogUpdate;
                CharacterDamageParser.IsEnabled = true;
                ExternalDamageParser.IsEnabled = true;
                Logger.Debug("(Re)Initializing DamageSystem for character '" + characterName + "'... DONE");
            }
            catch (Exception exc)
            {
                Logger.Warn("(Re)Initializing DamageSystem for character '" + characterName + "'... FAILED -> ", exc);
                return;
            }
        }

        #endregion

        #region Event handling

        #region ExternalDamageParser_OnDamageLogUpdate

        private static void ExternalDamageParser_OnDamageLogUpdate(ExternalDamageInformation damageInformation)
        {
            // Relays each parsed event unchanged to the plugin host.
            PluginManager.HostCommunication.PushExternalDamageInformation(damageInformation);
        }

        #endregion

        #region CharacterDamageParser_OnCharDamageLogUpdate

        private static void CharacterDamageParser_OnCharDamageLogUpdate(CharacterDamageInformation characterDamageInformation)
        {
            PluginManager.HostCommunication.PushCharacterDamage(characterDamageInformation);
        }

        #endregion

        #endregion
    }
}
