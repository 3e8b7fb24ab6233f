/*
 * Holds descriptive data a plugin exposes through MetaData. The strings start empty, the
 * background-only flag starts false, and Version starts as the version of the assembly whose code
 * called this constructor.
 */
using System.Reflection;

namespace taltaTro.ultimate_launcher.Contracts
{
    public class LauncherPluginMetaData
    {
        public LauncherPluginMetaData()
        {
            MenuCaption = string.Empty;
            Name = string.Empty;
            Version = Assembly.GetCallingAssembly().GetName().Version;
            Description = string.Empty;
            HomePage = string.Empty;
            IsBackgroundWorkerOnly = false;
        }
        
        public string MenuCaption { get; set; }

        public string Name { get; set; }

        public System.Version Version { get; set; }

        public string Description { get; set; }
        
        public string HomePage { get; set; }

        public bool IsBackgroundWorkerOnly { get; set; }
    }
}
