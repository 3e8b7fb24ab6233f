using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

// The settings tests share the config file beside the test exe.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace taltaTro.Tests
{
    internal static class TestSupport
    {
        /// <summary>
        /// The damage logs use a dot as the decimal mark; en-US reads a comma as a thousands
        /// separator, so a parser that swaps dots for commas fails there. TailParser raises on
        /// pool threads.
        /// </summary>
        public static void UseEnglishCulture()
        {
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
        }

        public static string NewTempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "taltaTro_" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }

        /// <summary>
        /// Waits for a polled parser to raise at least the given count of events.
        /// </summary>
        public static bool WaitFor<T>(List<T> received, int count, int milliseconds = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                lock (received)
                {
                    if (received.Count >= count)
                        return true;
                }
                Thread.Sleep(20);
            }
            return false;
        }
    }
}
