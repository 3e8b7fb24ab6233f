/*
 * Connects to the game through the NCON interface, polls it once a second for character
 * information and broadcasts changes, and offers WriteText and SetTextColor for sending text into
 * the game. Initialize must run first, since it creates the interface every other member uses. A
 * change in name, clan, faction or zone is pushed to the plugin host, stored in
 * CharacterInformation and handed to DamageSystemManager.ChangeCharacter. The last seen values are
 * kept in static fields for the next comparison.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using log4net;
using taltaTro.Hurricane.Games.Neocron.NCON;
using taltaTro.Launcher.PluginManagement;

namespace taltaTro.Launcher.NeocronIO
{
    public static class OutputManager
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(OutputManager));
        /// <summary>
        /// Specifies characterRelated information
        /// </summary>
        public static CharacterInformation CharacterInformation { get; private set; }

        /// <summary>
        /// Gets the neocon interface
        /// </summary>	
        public static INconInterface Interface { get { return _interface; } }

        private static String _lastCharacter;
        private static String _lastSector;
        private static String _lastFaction;
        private static String _lastClan;
        private static INconInterface _interface;

        /// <summary>
        /// Initializes the output manager
        /// </summary>
        public static void Initialize()
        {
            try
            {
                Logger.Debug("Initializing NCON...");
                _interface = new NconInterface();
                // A Windows Forms timer raises Tick through the message loop of the thread that
                // created it, so polling runs on that thread and not in parallel with itself.
                var characterTimer = new System.Windows.Forms.Timer { Interval = 1000 };
                characterTimer.Tick += (_, e) =>
                {
                    if (!IsNeocronRunning())
                    {
                        return;
                    }
                    var characterInformation = _interface.RequestCharacterInformation();
                    if (HasSomethingChanged(characterInformation))
                    {
                        // An empty name skips the update and leaves the stored snapshot untouched,
                        // so the same result is compared again on the next tick.
                        if (!String.IsNullOrEmpty(characterInformation.Name))
                        {
                            PluginManager.HostCommunication.PushCharacterInformation(characterInformation);
                            // CharacterInformation is set before ChangeCharacter so that
                            // DamageSystemManager, whose first initialization reads this name,
                            // sees the new character.
                            CharacterInformation = characterInformation;
                            NeocronIO.DamageSystemManager.ChangeCharacter(characterInformation.Name);
                            SetCheckingData(characterInformation);
                        }
                    }
                };
                characterTimer.Enabled = true;
                Logger.Debug("Initializing NCON... DONE");
            }
            catch (Exception exc)
            {
                Logger.Error("Initializing NCON... FAILED", exc);
                return;
            }
        }

        private static Boolean IsNeocronRunning()
        {
            // Enumerates every running process each second; a match is any name that starts with
            // "client" after lowercasing, such as "Client" or "client2".
            var processes = Process.GetProcesses();
            foreach (var process in processes)
            {
                var name = process.ProcessName;
                if (name.ToLower().StartsWith("client"))
                {
                    return true;
                }
            }
            return false;
        }

        private static Boolean HasSomethingChanged(CharacterInformation characterInformation)
        {
            // The stored values start as null, so the first result with a non-null field counts as
            // a change. Example: same name, clan and faction but a new zone returns true at the
            // zone check.
            if (characterInformation.Name != _lastCharacter)
            {
                return true;
            }
            if (characterInformation.ClanName != _lastClan)
            {
                return true;
            }
            if (characterInformation.Faction != _lastFaction)
            {
                return true;
            }
            if (characterInformation.Zone != _lastSector)
            {
                return true;
            }
            return false;
        }

        private static void SetCheckingData(CharacterInformation characterInformation)
        {
            _lastCharacter = characterInformation.Name;
            _lastSector = characterInformation.Zone;
            _lastClan = characterInformation.ClanName;
            _lastFaction = characterInformation.Faction;
        }

        /// <summary>
        /// Writes text to neocron output using the NCON tool
        /// </summary>
        /// <param name="text"></param>
        public static void WriteText(String text)
        {
            _interface.SendTextMessage(text);
        }

        /// <summary>
        /// Sets the text color
        /// </summary>
        /// <param name="color"></param>
        public static void SetTextColor(Color color)
        {
            _interface.SendTextColor(color);
        }
    }
}
