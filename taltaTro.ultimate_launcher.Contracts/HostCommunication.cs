/*
 * Relays data from the host to subscribers: the host calls a Push method with a console line,
 * character information or a damage record, and that method raises the matching event only when at
 * least one handler is attached. The game interface and launcher settings are set once in the
 * constructor and cannot be replaced afterward, because their setters are private. Subscribers
 * such as LauncherPlugin read them to write to the game and to reach configuration.
 */
using taltaTro.Hurricane.Games.Neocron.NCON;
using taltaTro.Hurricane.Games.Neocron.Parser;

namespace taltaTro.ultimate_launcher.Contracts
{
    public class HostCommunication
    {
        public delegate void NeocronTextInput(ConsoleLogItem consoleLogItem);
        public delegate void CharacterInformationChanges(CharacterInformation characterInformation);
        public delegate void CharacterDamage(CharacterDamageInformation characterDamageInformation);
        public delegate void ExternalDamage(ExternalDamageInformation externalDamageInformation);

        #region Public Event Properties

        public event NeocronTextInput OnNeocronConsoleHasChanged;
        public event CharacterInformationChanges OnCharacterInformationChange;
        public event CharacterDamage OnCharacterDamageInformationReceived;
        public event ExternalDamage OnExternalDamageInformationReceived;
        #endregion

        #region Constructor

        /// <summary>
        /// Neither argument is checked here; LauncherPlugin tests the game interface for null
        /// before each of its uses.
        /// </summary>
        public HostCommunication(INconInterface neocronInterface, LauncherSettings settings)
        {
            NeocronInterface = neocronInterface;
            Settings = settings;
        }

        #endregion

        #region Public Properties

        public INconInterface NeocronInterface { get; private set; }

        public LauncherSettings Settings { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Handlers run synchronously on the caller's thread in subscription order. If one throws,
        /// the exception reaches the pusher and later handlers are skipped. LauncherPlugin's
        /// handlers swallow their own exceptions through TryAction.
        /// </summary>
        public void PushConsole(ConsoleLogItem consoleLogItem)
        {
            // No Subscribers, no event
            
            if (OnNeocronConsoleHasChanged == null)
                return;

            // Broadcast event
            OnNeocronConsoleHasChanged(consoleLogItem);
        }

        public void PushCharacterInformation(CharacterInformation characterInformation)
        {
            // No Subscribers, no event
            if (OnCharacterInformationChange == null)
                return;

            // Broadcast event
            OnCharacterInformationChange(characterInformation);
        }

        public void PushCharacterDamage(CharacterDamageInformation characterDamageInformation)
        {
            // No Subscribers, no event
            if (OnCharacterDamageInformationReceived == null)
                return;

            // Broadcast event
            OnCharacterDamageInformationReceived(characterDamageInformation);
        }

        public void PushExternalDamageInformation(ExternalDamageInformation externalDamageInformation)
        {
            // No Subscribers, no event
            if (OnExternalDamageInformationReceived == null)
                return;

            // Broadcast event
            OnExternalDamageInformationReceived(externalDamageInformation);
        }
        
        #endregion
    }
}
