/*
 * Wraps a ready-made view and metadata as a launcher plugin whose Start and Stop do nothing and
 * always report success.
 */
using System.Windows;
using taltaTro.ultimate_launcher.Contracts;

namespace taltaTro.Launcher.ViewModels
{
    public class StandardPlugin : LauncherPlugin
    {
        /// <summary>
        /// Passes hostCommunication to the base and stores the supplied view and metadata.
        /// </summary>
        public StandardPlugin(HostCommunication hostCommunication, FrameworkElement frameworkElement, LauncherPluginMetaData metaData) : base(hostCommunication)
        {
            View = frameworkElement;
            MetaData = metaData;
        }

        public override bool Start()
        {
            return true;
        }

        public override bool Stop()
        {
            return true;
        }
    }
}
