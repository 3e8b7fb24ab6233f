namespace taltaTro.Hurricane.Games.Neocron.Parser
{
    /// <summary>
    /// Raises damage log updates; events are delivered only while IsEnabled is true, per the
    /// property's contract.
    /// </summary>
    public interface IDamageLogParser
    {
        /// <summary>
        /// Called when [damage log update].
        /// </summary>
        event DamageLogParser.DamageLogUpdate OnDamageLogUpdate;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        bool IsEnabled { get; set; }
    }
}
