/*
 * Holds a character's server, name, zone, faction, rank and clan details as plain strings, filled
 * in by NconInterface from reply messages.
 */
namespace taltaTro.Hurricane.Games.Neocron.NCON
{
	public class CharacterInformation
	{
		public string Server { get; set; }
		public string Name { get; set; }
		public string Zone { get; set; }
		public string Faction { get; set; }
		public string Rank { get; set; }
		public string ClanName { get; set; }
		public string ClanShortName { get; set; }
		public string ClanLevel { get; set; }
		public string ClanRank { get; set; }
	}
}
