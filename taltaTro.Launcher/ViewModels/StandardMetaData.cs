/*
 * Plugin metadata type that adds nothing to LauncherPluginMetaData.
 */
using taltaTro.ultimate_launcher.Contracts;

namespace taltaTro.Launcher.ViewModels
{
    public class StandardMetaData : LauncherPluginMetaData
    {
    }
}
