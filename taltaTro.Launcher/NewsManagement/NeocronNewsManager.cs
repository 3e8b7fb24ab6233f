/*
 * Downloads the launcher news feed from the configured URL and keeps the parsed items in News.
 */
using System;
using System.Collections.Generic;
using System.Net;
using log4net;
using taltaTro.Hurricane.Games.Neocron.Parser;
using taltaTro.Launcher.Settings;

namespace taltaTro.Launcher.NewsManagement
{
    public static class NeocronNewsManager
    {
        private static readonly ILog Logger;

        static NeocronNewsManager()
        {
            Logger = LogManager.GetLogger(typeof(NeocronNewsManager));
            // Starts with an empty list so News is never null before the first successful Scan.
            News = new List<LauncherNewsItem>();
        }

        /// <summary>
        /// Hold the parsed news
        /// </summary>
        public static IEnumerable<LauncherNewsItem> News { get; internal set; }

        /// <summary>
        /// Scans for news
        /// </summary>
        public static void Scan()
        {
            Logger.Debug("Retrieving news...");
            try
            {
                WebClient client = new WebClient();
                Byte[] buffer = client.DownloadData(SettingsManager.LauncherSettings.LauncherNewsUrl);
                client.Dispose();

                LauncherNewsParser newsParser = new LauncherNewsParser();
                // News is replaced only after download and parsing both succeed, so a failed Scan
                // keeps the previous items.
                News = newsParser.Parse(buffer);
                Logger.Debug("Retrieving news... DONE");
            }
            catch (Exception exc)
            {
                Logger.Error("Retrieving news... FAILED", exc);
                // The caught exception is only logged; callers receive a new
                // InvalidOperationException carrying just a generic message.
                throw new InvalidOperationException("An error occured while retrieving the news.");
            }
        }
    }
}
