/*
 * Defines one shared string constant, "SPLASH", for the launcher's bootstrapping code.
 */
namespace taltaTro.Launcher.Bootstrapping
{
    public static class UiThreads
    {        
        public const string Splash = "SPLASH";
    }
}
