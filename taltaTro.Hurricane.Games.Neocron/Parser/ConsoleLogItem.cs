/*
 * Holds one console log entry: its time, channel, writer and text, plus local-only and command
 * flags.
 */
namespace taltaTro.Hurricane.Games.Neocron.Parser
{
	using System;

	public class ConsoleLogItem
	{
		public DateTime TimeStamp { get; set; }
		public string Channel { get; set; }
		public string Writer { get; set; }
		public string Text { get; set; }
		public bool IsLocalOnly { get; set; }
		public bool IsCommand { get; set; }
	}
}
