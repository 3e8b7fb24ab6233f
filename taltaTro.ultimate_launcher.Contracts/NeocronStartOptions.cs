/*
 * Handed to plugin handlers before game launch, which may set AbortNeocronStart.
 */
namespace taltaTro.ultimate_launcher.Contracts
{
    public class NeocronStartOptions
    {
        public bool AbortNeocronStart { get; set; }
        public string NeocronPath { get; set; }
    }
}
