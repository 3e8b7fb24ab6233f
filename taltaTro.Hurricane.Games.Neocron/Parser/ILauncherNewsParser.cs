namespace taltaTro.Hurricane.Games.Neocron.Parser
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Turns launcher news HTML, given as a file path or raw bytes, into news items.
    /// </summary>
    public interface ILauncherNewsParser
    {
        /// <summary>
        /// Parses the specified HTML content file.
        /// </summary>
        /// <param name="htmlContentFile">The HTML content file.</param>
        /// <returns>IEnumerable&lt;LauncherNewsItem&gt;.</returns>
        IEnumerable<LauncherNewsItem> Parse(String htmlContentFile);

        /// <summary>
        /// Parses the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns>IEnumerable&lt;LauncherNewsItem&gt;.</returns>
        IEnumerable<LauncherNewsItem> Parse(Byte[] stream);
    }
}
