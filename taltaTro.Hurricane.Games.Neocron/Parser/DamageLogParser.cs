/*
 * Follows the damage log and raises an ExternalDamageInformation event for every line of each new
 * chunk. The class is itself the TailParser for Damage_00.log in the given folder and handles its
 * own OnChange. Values from DAMAGEINFO, DamageCause, DamageType and INS or DOT lines are kept in
 * locals for the whole chunk, so each event carries everything read so far in that chunk. The
 * DamageOverTime and InstantDamage objects are the same instances in every event of one chunk.
 */
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using taltaTro.Hurricane.Extensions;
using taltaTro.Hurricane.IO.Parser;

namespace taltaTro.Hurricane.Games.Neocron.Parser
{
	public class DamageLogParser : TailParser, IDamageLogParser
	{
		public delegate void DamageLogUpdate(ExternalDamageInformation damageInformation);

		public DamageLogParser(string logPath)
			: base(Path.Combine(logPath, "Damage_00.log"))
		{
			// Subscribes to the inherited OnChange so each chunk the base class reports reaches
			// ProcessDamageLogData.
			OnChange += DamageLogParser_OnChange;
		}

		private void DamageLogParser_OnChange(byte[] buffer, string text)
		{
			ProcessDamageLogData(text);
		}

		private void ProcessDamageLogData(string data)
		{
			// These locals start empty or zero for each chunk, and nothing is kept between chunks.
			var attacker = string.Empty;

			var weaponId = 0;
			float damageFactor = 0;
			float energyValue = 0;
			float effectValue = 0;

			var damageCause = string.Empty;
			var damageType = string.Empty;
			var kind = string.Empty;

			var damageOverTime = new DamageOverTime();
			var instantDamage = new InstantDamage();

			// Lines are split on '\n' only, so a '\r' can stay at the end of a line; float.Parse
			// accepts it as trailing white space.
			foreach (var splitData in data.Split('\n'))
			{
				#region damage information

				// "DAMAGEINFO" lines, such as the "DAMAGEINFO - LOG" line below, are taken.
				if (splitData.Left(10).ToUpper() == "DAMAGEINFO".ToUpper())
				{
					// The attacker is the text inside the first pair of parentheses on the line.
					attacker = splitData.Extract("(", ")");
					// Line and marker are both upper-cased so matching ignores case; the sample
					// line below gives 3.
					weaponId = int.Parse(splitData.ToUpper().Extract("WeaponID ".ToUpper(), ","));
					// Like all values of the log, these use a dot as the decimal mark.
					damageFactor = float.Parse(splitData.ToUpper().Extract("DmgFac ".ToUpper(), ","), CultureInfo.InvariantCulture);
					// From the same sample, DMGFAC gives 1, ENERGY 12 and EFFECT 100, each read up
					// to the next comma.
					energyValue = float.Parse(splitData.ToUpper().Extract("Energy ".ToUpper(), ","), CultureInfo.InvariantCulture);
					effectValue = float.Parse(splitData.ToUpper().Extract("Effect ".ToUpper(), ","), CultureInfo.InvariantCulture);

					//"DAMAGEINFO - LOG: Attacker: neo_castle(ID: 62, Kind: 1), Target: d_19_740-enviro-corp(ID: 295, Kind: 1), WeaponId 3,80140391, BulletId: 1, DmgFac 1, Energy 12, Effect 100, ReactTime 0.20000000";
				}

				if (splitData.Left(11).ToUpper() == "DamageCause".ToUpper())
				{
					// The sample below gives "Ambience".
					damageCause = splitData.Extract(": ", "!");

					//"DamageCause: Ambience!";
				}

				if (splitData.Left(10).ToUpper() == "DamageType".ToUpper())
				{
					damageType = splitData.Extract(": ", "!");

					//"DamageType: Regular";
				}

				// The first three characters are compared without regard to case, so both INS and
				// DOT lines enter here.
				if (splitData.Left(3).ToUpper() == "INS".ToUpper() || splitData.Left(3).ToUpper() == "DOT".ToUpper())
				{
					// kind is the text before the first colon, such as "DOT - FUL", and keeps that
					// value for the lines after it. FUL fills Psi, XRR XRay, POR Poison, FIR Heat,
					// ENR Energy, FCR Force and PCR Pierce; any other code sets kind but no value.
					kind = splitData.Extract("", ":");

					//"DOT - FUL: 0.0113333333 Duration: 327690"
					//"DOT - XRR: 0.0180000 Duration: 4.59996e+06"
					//"DOT - POR: 0.0050000 Duration: 4.59996e+06"
					//"DOT - FIR: 0.0100000 Duration: 360000"
					//"DOT - ENR: 0.0040000 Duration: 4.59996e+06"
					//"DOT - FCR: 0.0020000 Duration: 4.59996e+06"
					//"DOT - PCR: 0.0030000 Duration: 4.59996e+06"
					//"INS - FUL: 14.7200003 "
					//"INS - XRR: 0.0000000 "
					//"INS - POR: 0.0000000 "
					//"INS - FIR: 0.0000000 "
					//"INS - ENR: 0.0000000 "
					//"INS - FCR: 0.0000000 "
					//"INS - PCR: 0.0000000 "
					//"INS - FUL: 14"

					#region damage over time

					if (kind.ToUpper() == "DOT - FUL".ToUpper())
					{
						// Value is read from after the colon up to " DURATION", which follows it in
						// the upper-cased line.
						damageOverTime.Psi.Value = float.Parse(splitData.ToUpper().Extract(":".ToUpper(), " Duration".ToUpper()), CultureInfo.InvariantCulture);
						// float.Parse's default style accepts an exponent, so "DURATION:
						// 4.59996E+06" gives 4599960.
						damageOverTime.Psi.Duration = float.Parse(splitData.ToUpper().Extract("Duration: ".ToUpper(), ""), CultureInfo.InvariantCulture);
					}

					if (kind.ToUpper() == "DOT - XRR".ToUpper())
					{
						damageOverTime.XRay.Value = float.Parse(splitData.ToUpper().Extract(":".ToUpper(), " Duration".ToUpper()), CultureInfo.InvariantCulture);
						damageOverTime.XRay.Duration = float.Parse(splitData.ToUpper().Extract("Duration: ".ToUpper(), ""), CultureInfo.InvariantCulture);
					}

					if (kind.ToUpper() == "DOT - POR".ToUpper())
					{
						damageOverTime.Poison.Value = float.Parse(splitData.ToUpper().Extract(":".ToUpper(), " Duration".ToUpper()), CultureInfo.InvariantCulture);
						damageOverTime.Poison.Duration = float.Parse(splitData.ToUpper().Extract("Duration: ".ToUpper(), ""), CultureInfo.InvariantCulture);
					}

					if (kind.ToUpper() == "DOT - FIR".ToUpper())
					{
						damageOverTime.Heat.Value = float.Parse(splitData.ToUpper().Extract(":".ToUpper(), " Duration".ToUpper()), CultureInfo.InvariantCulture);
						damageOverTime.Heat.Duration = float.Parse(splitData.ToUpper().Extract("Duration: ".ToUpper(), ""), CultureInfo.InvariantCulture);
					}

					if (kind.ToUpper() == "DOT - ENR".ToUpper())
					{
						damageOverTime.Energy.Value = float.Parse(splitData.ToUpper().Extract(":".ToUpper(), " Duration".ToUpper()), CultureInfo.InvariantCulture);
						damageOverTime.Energy.Duration = float.Parse(splitData.ToUpper().Extract("Duration: ".ToUpper(), ""), CultureInfo.InvariantCulture);
					}

					if (kind.ToUpper() == "DOT - FCR".ToUpper())
					{
						damageOverTime.Force.Value = float.Parse(splitData.ToUpper().Extract(":".ToUpper(), " Duration".ToUpper()), CultureInfo.InvariantCulture);
						damageOverTime.Force.Duration = float.Parse(splitData.ToUpper().Extract("Duration: ".ToUpper(), ""), CultureInfo.InvariantCulture);
					}

					if (kind.ToUpper() == "DOT - PCR".ToUpper())
					{
						damageOverTime.Pierce.Value = float.Parse(splitData.ToUpper().Extract(":".ToUpper(), " Duration".ToUpper()), CultureInfo.InvariantCulture);
						damageOverTime.Pierce.Duration = float.Parse(splitData.ToUpper().Extract("Duration: ".ToUpper(), ""), CultureInfo.InvariantCulture);
					}
					
					#endregion

					#region instant damage

					if (kind.ToUpper() == "INS - FUL".ToUpper())
					{
						// The text after the colon in "INS - FUL: 14.7200003 " has blanks around
						// the number, which float.Parse allows, giving 14.72.
						instantDamage.Psi = float.Parse(splitData.ToUpper().Extract(":".ToUpper(), ""), CultureInfo.InvariantCulture);
					}

					if (kind.ToUpper() == "INS - XRR".ToUpper())
					{
						instantDamage.XRay = float.Parse(splitData.ToUpper().Extract(":".ToUpper(), ""), CultureInfo.InvariantCulture);
					}

					if (kind.ToUpper() == "INS - POR".ToUpper())
					{
						instantDamage.Poison = float.Parse(splitData.ToUpper().Extract(":".ToUpper(), ""), CultureInfo.InvariantCulture);
					}

					if (kind.ToUpper() == "INS - FIR".ToUpper())
					{
						instantDamage.Heat = float.Parse(splitData.ToUpper().Extract(":".ToUpper(), ""), CultureInfo.InvariantCulture);
					}

					if (kind.ToUpper() == "INS - ENR".ToUpper())
					{
						instantDamage.Energy = float.Parse(splitData.ToUpper().Extract(":".ToUpper(), ""), CultureInfo.InvariantCulture);
					}

					if (kind.ToUpper() == "INS - FCR".ToUpper())
					{
						instantDamage.Force = float.Parse(splitData.ToUpper().Extract(":".ToUpper(), ""), CultureInfo.InvariantCulture);
					}

					if (kind.ToUpper() == "INS - PCR".ToUpper())
					{
						instantDamage.Pierce = float.Parse(splitData.ToUpper().Extract(":".ToUpper(), ""), CultureInfo.InvariantCulture);
					}

					#endregion
				}

				// Raised once per line, including lines that matched nothing and the empty piece
				// after a trailing newline, each time with the latest values.
				if (OnDamageLogUpdate != null)
					OnDamageLogUpdate(new ExternalDamageInformation(attacker, weaponId, damageFactor, energyValue, effectValue, damageCause, damageType, kind, damageOverTime, instantDamage));  

				#endregion
			}
		}

		public event DamageLogUpdate OnDamageLogUpdate;

		/// <summary>
		/// The explicit interface member forwards to the inherited IsEnabled.
		/// </summary>
		bool IDamageLogParser.IsEnabled
		{
			get { return base.IsEnabled; }
			set { base.IsEnabled = value; }
		}
	}
}
