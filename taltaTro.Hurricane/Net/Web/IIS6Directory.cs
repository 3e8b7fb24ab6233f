/*
 * Parses an IIS 6 style HTML directory listing into items. The page is split into chunks ending in
 * "</A><br>", each holding a date, time and size line followed by a link. Directory entries are
 * dropped because their link ends in "/" and so gives no file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using taltaTro.Hurricane.Extensions;

namespace taltaTro.Hurricane.Net.Web
{
    public class IIS6Directory : IISDirectory
    {
        public IIS6Directory(string url)
            : base(url)
        {
        }

        protected override void ParseStream(string url, string stringStream, List<IISDirectoryItem> directoryItems)
        {
            foreach (var item in stringStream.Split(new[] { "</A><br>" }, StringSplitOptions.None))
            {
                var itemHref = item.Extract("<A HREF=\"", "\"");
                if (!itemHref.Contains("/")) continue;

                var filename = Path.GetFileName(itemHref);
                if (string.IsNullOrEmpty(filename)) continue;

                // Keeps only the text after the last tag before the link, which is the date, time
                // and size line.
                var infoline = item.Substring(0, item.IndexOf("<A HREF=", StringComparison.Ordinal));
                infoline = infoline.Substring(infoline.LastIndexOf('>') + 1);
                // Url holds the listing page address, not the file's own link.
                var iisDirectoryItem = new IISDirectoryItem { Filename = filename, Url = url };
                AddExtraInformations(iisDirectoryItem, infoline);

                directoryItems.Add(iisDirectoryItem);
            }
        }

        private static void AddExtraInformations(IISDirectoryItem directoryItem, string extraInformation)
        {
            // Any parse failure is swallowed, leaving Size at 0 and TimeStamp at its default.
            try
            {
                var trimmedInformation = extraInformation.Trim();
                // Date and time run up to the first "M" of AM or PM, and the size is the piece
                // that follows that marker.
                var dateTime = trimmedInformation.Substring(0, trimmedInformation.IndexOf("M", StringComparison.Ordinal) + 1);
                var size = trimmedInformation.Split(new[] { "PM", "AM" }, StringSplitOptions.RemoveEmptyEntries)[1].Trim();

                directoryItem.Size = long.Parse(size);
                directoryItem.TimeStamp = DateTime.Parse(dateTime);

            }
            catch (Exception)
            {

            }
        }
    }
}
