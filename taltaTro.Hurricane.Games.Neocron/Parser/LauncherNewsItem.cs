/*
 * Holds one parsed launcher news entry: its patch level, title, content and timestamp.
 */
namespace taltaTro.Hurricane.Games.Neocron.Parser
{
    using System;

    public class LauncherNewsItem
    {
        public Int32 PatchLevel { get; set; }
        public String Title { get; set; }
        public String Content { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
