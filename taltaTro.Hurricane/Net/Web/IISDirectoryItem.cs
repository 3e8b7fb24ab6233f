/*
 * Holds one listed file's name, listing page address, byte size and time stamp.
 */
using System;

namespace taltaTro.Hurricane.Net.Web
{
    public class IISDirectoryItem
    {
        public string Filename { get; set; }
        public string Url { get; set; }
        public long Size { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
