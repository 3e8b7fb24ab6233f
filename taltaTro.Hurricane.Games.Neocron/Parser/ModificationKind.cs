/*
 * Distinguishes damage from healing as the two kinds of modification.
 */
namespace taltaTro.Hurricane.Games.Neocron.Parser
{
    public enum ModificationKind
    {
        Damage,
        Heal
    }
}
