/*
 * Turns text appended to a game console log into structured entries and raises one event per
 * usable line. The base tail parser reports new text, the handler splits it into lines, and each
 * line is parsed into a timestamp, an optional channel, a writer and a message before OnChange
 * fires.
 */
namespace taltaTro.Hurricane.Games.Neocron.Parser
{
    using System;
    using taltaTro.Hurricane.Extensions;
    using taltaTro.Hurricane.IO.Parser;

    /// <summary>
    /// Parses a Neocron Console Log
    /// </summary>
    /// <example>
    /// 02-05-2013 12:31:14 > Player_One > test : Test Text 1
    /// 02-05-2013 12:31:49 > Player_Two : Test Text
    /// 02-05-2013 12:33:14 > zone > 21-12-99 > SYSTEM : perk ReworksCost
    /// 02-05-2013 12:33:14 > chat > 21-12-99 > Player_Three: Test Text 2
    /// </example>
    public class ConsoleLogParser : TailParser, IConsoleLogParser
    {
        public event Change OnChange;

        public ConsoleLogParser(String fileName)
            : base(fileName)
        {
            // Subscribing here is what drives all parsing; without it the new text reported by the
            // base class is never split into entries.
            base.OnChange += new TailParser.Change(ConsoleLogParser_OnChange);
        }
        
        void ConsoleLogParser_OnChange(byte[] buffer, String text)
        {
            // Splitting on each newline character separately turns every CRLF into an extra empty
            // piece, which the blank check below skips.
            foreach (String item in text.Split(Environment.NewLine.ToCharArray()))
            {
                if (string.IsNullOrEmpty(item.Trim()) == false)
                {
                    ParseLine(item);
                }
            }
        }

        private void ParseLine(String text)
        {
            // Any exception while parsing, including an unparsable date, drops the line without
            // raising an event.
            try
            {
                var timeStamp = text.Extract(string.Empty, ">").Trim();
                ConsoleLogItem consoleLogItem = new ConsoleLogItem
                {
                    TimeStamp = ConvertToDateTime(timeStamp)
                };

                string channel = string.Empty;
                // The piece count decides the layout: the first example line splits into three
                // pieces and takes the channel branch, while "02-05-2013 12:31:49 > Player_Two :
                // Test Text" gives two pieces and is read as timestamp and writer only.
                var items = text.Split(new[] { "> " }, StringSplitOptions.RemoveEmptyEntries);

                string writer = null;
                
                if (items.Length > 2)
                {
                    channel = text.Extract(timeStamp + " >", "> ").Trim();
                    writer = text.Extract(timeStamp + " > " + channel + " > ", " : ").Trim();
                }
                else
                {
                    writer = text.Extract(timeStamp + " > ", " : ").Trim();
                }

                consoleLogItem.Channel = channel;
                consoleLogItem.Writer = writer;
                // A line with no writer is treated as local only, and its text is then everything
                // after the timestamp rather than everything after the writer.
                consoleLogItem.IsLocalOnly = string.IsNullOrEmpty(consoleLogItem.Writer);
                consoleLogItem.Text = consoleLogItem.IsLocalOnly ? text.Extract(timeStamp + " > ", String.Empty) : text.Extract(consoleLogItem.Writer + " : ", String.Empty);
                consoleLogItem.IsCommand = consoleLogItem.Text.StartsWith("/");

                if (OnChange != null && !String.IsNullOrEmpty(consoleLogItem.Text))
                {
                    OnChange(consoleLogItem);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Expects day-month-year, then hour:minute:second, so "02-05-2013 12:31:14" becomes 2 May
        /// 2013 at 12:31:14; non-numeric parts or an impossible date throw.
        /// </summary>
        private static DateTime ConvertToDateTime(String neocronTimeStamp)
        {
            var day = neocronTimeStamp.Extract(string.Empty, "-");
            // Each part is located by searching for the previous value plus its separator from
            // where that value starts, so equal values such as day and month both being "02" work.
            var month = neocronTimeStamp.Extract(day + "-", "-");
            var year = neocronTimeStamp.Extract(month + "-", " ", day.Length + 1);
            var time = neocronTimeStamp.Extract(" ", string.Empty);
            var hour = time.Extract(string.Empty, ":");
            var minute = time.Extract(hour + ":", ":");
            var second = time.Extract(minute + ":", string.Empty, hour.Length + 1);

            DateTime timeStamp = new DateTime(Int32.Parse(year), Int32.Parse(month), Int32.Parse(day), Int32.Parse(hour), Int32.Parse(minute), Int32.Parse(second));
            return timeStamp;
        }

        #region IConsoleLogParser Members

        bool IConsoleLogParser.IsEnabled
        {
            get
            {
                return base.IsEnabled;
            }
            set
            {
                base.IsEnabled = value;
            }
        }

        public delegate void Change(ConsoleLogItem consoleLogItem);

        #endregion
    }
}
