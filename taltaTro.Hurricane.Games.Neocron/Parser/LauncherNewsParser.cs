/*
 * Turns a launcher news HTML page into a list of LauncherNewsItem values. The path overload checks
 * the file exists and reads its bytes, and the byte overload wraps any parsing failure in an
 * InvalidOperationException. ProcessingFile cuts the news block into items where one news div ends
 * and the next begins. Each item gets a title, text with break tags turned into newlines, a time
 * stamp from its footer and the page's server version.
 */
namespace taltaTro.Hurricane.Games.Neocron.Parser
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	using taltaTro.Hurricane.Extensions;

	public class LauncherNewsParser : ILauncherNewsParser
	{
		public IEnumerable<LauncherNewsItem> Parse(string htmlContentFile)
		{
			// A missing file throws FileNotFoundException here, outside the wrapping in the byte
			// overload.
			if (!File.Exists(htmlContentFile))
				throw new FileNotFoundException(htmlContentFile);

			return Parse(File.ReadAllBytes(htmlContentFile));
		}

		public IEnumerable<LauncherNewsItem> Parse(byte[] stream)
		{
			try
			{
				return ProcessingFile(stream);
			}
			catch (Exception ex)
			{
				// The original exception is kept as the inner exception.
				throw new InvalidOperationException("Can't parse file, is this the correct format?", ex);
			}
		}

		private static IEnumerable<LauncherNewsItem> ProcessingFile(byte[] stream)
		{
			var result = new List<LauncherNewsItem>();

			var content = Encoding.Default.GetString(stream);

			var contentDiv = content.Extract("<div class='newshl'>", "</body>");
			// The limit is the text length, far above the number of pieces, so it never cuts the
			// split short; an empty block gives a limit of 0 and no items.
			var newsSplitter = contentDiv.Split(new[] { "</div><div class='newshl'>" }, contentDiv.Length, StringSplitOptions.None);

			// Read once and given to every item; a non-numeric version throws and is wrapped by
			// Parse.
			var patchLevel = int.Parse(content.Extract("<div>Server version: ", "</div>"));

			foreach (var news in newsSplitter)
			{
				var newsItem = new LauncherNewsItem();

				var title = news.Extract(string.Empty, "</div>");
				if (title.Replace("\r", string.Empty).Replace("\n", string.Empty).Trim().StartsWith("<div"))
				{
					title = news.Extract("<div class='newshl'>", "</div>");
				}

				newsItem.Title = title;

				var textData = news.Extract("<div class='newstxt'>", "</div>");
				textData = textData.Replace("<br />", Environment.NewLine);
				textData = textData.Replace("<p />", Environment.NewLine);
				textData = textData.Replace("<p>", string.Empty);
				textData = textData.Replace("<i>", string.Empty);
				textData = textData.Replace("<br>", string.Empty);
				newsItem.Content = textData;

				var footData = news.Extract("<div class='newsfoot'>", string.Empty);
				if (footData.Contains("</div>"))
				{
					footData = footData.Extract(string.Empty, "</div>");
				}

				// A slash marks the English month/day/year form; otherwise the footer is read as
				// day.month.year.
				newsItem.TimeStamp = footData.Contains("/")
										 ? ConvertToDateTime(footData, "/")
										 : ConvertToDateTime(footData, ".", false);

				newsItem.PatchLevel = patchLevel;
				result.Add(newsItem);
			}

			return result;
		}

		private static DateTime ConvertToDateTime(string neocronTimeStamp, string separator = "-", bool isEnglish = true)
		{
			var part1 = neocronTimeStamp.Extract(string.Empty, separator);
			var part2 = neocronTimeStamp.Extract(part1 + separator, separator);
			var part3 = neocronTimeStamp.Extract(part2 + separator, " ", part1.Length + separator.Length);
			var time = neocronTimeStamp.Extract(" ", string.Empty);

			var hourText = time.Extract(string.Empty, ":");
			var minuteText = time.Extract(hourText + ":", string.Empty);
			// With an am/pm marker, "6:30 pm" becomes hour 18 and "12:10 am" hour 0.
			var hour = int.Parse(hourText);
			if (minuteText.Contains("pm") || minuteText.Contains("am"))
				hour = hour % 12 + (minuteText.Contains("pm") ? 12 : 0);
			minuteText = minuteText.Replace("pm", string.Empty).Replace("am", string.Empty);

			// The English form takes part1 as the month and part2 as the day, and the other form
			// swaps them; part3 is the year in both.
			return isEnglish ? new DateTime(int.Parse(part3), int.Parse(part1), int.Parse(part2), hour, int.Parse(minuteText), 0) : new DateTime(int.Parse(part3), int.Parse(part2), int.Parse(part1), hour, int.Parse(minuteText), 0);
		}
	}
}
