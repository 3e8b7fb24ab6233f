using System;
using taltaTro.ultimate_launcher.Contracts;

namespace taltaTro.Launcher.ViewModels
{
    public class StandardMetaData : LauncherPluginMetaData
    {
        public string MenuCaption { get; set; }
        public string Name { get; set; }
        public Version Version { get; set; }
        public string Description { get; set; }
        public string HomePage { get; set; }
        public bool IsBackgroundWorkerOnly { get; set; }
    }
}
