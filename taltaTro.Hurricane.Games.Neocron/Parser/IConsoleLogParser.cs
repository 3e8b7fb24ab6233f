namespace taltaTro.Hurricane.Games.Neocron.Parser
{
    using System;

    /// <summary>
    /// Parses a Neocron Console Log
    /// </summary>
    public interface IConsoleLogParser
    {
        /// <summary>
        /// Raised once per parsed console line whose text is non-empty.
        /// </summary>
        event ConsoleLogParser.Change OnChange;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        bool IsEnabled { get; set; }
    }
}
