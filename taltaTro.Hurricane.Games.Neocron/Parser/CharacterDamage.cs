/*
 * Plain data holders for the two damage logs. DamageOverTime and InstantDamage keep one value per
 * damage type for DamageLogParser, and DamageOverTime creates all seven ValueDuration entries up
 * front so the parser can set them without null checks. CharacterDamage, DamageInfo and
 * CharacterSystem hold what CharacterDamageLogParser reads from a character's log, and
 * CharacterDamageInformation bundles them with the character name for its update event.
 */
namespace taltaTro.Hurricane.Games.Neocron.Parser
{
	public class DamageOverTime
	{
		public ValueDuration XRay { get; set; }
		public ValueDuration Energy { get; set; }
		public ValueDuration Heat { get; set; }
		public ValueDuration Poison { get; set; }
		public ValueDuration Psi { get; set; }
		public ValueDuration Pierce { get; set; }
		public ValueDuration Force { get; set; }

		public DamageOverTime()
		{
			XRay = new ValueDuration();
			Energy = new ValueDuration();
			Heat = new ValueDuration();
			Poison = new ValueDuration();
			Psi = new ValueDuration();
			Pierce = new ValueDuration();
			Force = new ValueDuration();
		}
	}

	public class ValueDuration
	{
		public float Value { get; set; }
		public float Duration { get; set; }
	}

	public class InstantDamage
	{
		public float XRay { get; set; }
		public float Energy { get; set; }
		public float Heat { get; set; }
		public float Poison { get; set; }
		public float Psi { get; set; }
		public float Pierce { get; set; }
		public float Force { get; set; }
	}


	public class CharacterDamage
	{
		/// <summary>
		/// Signed amount from the Target line; CharacterDamageLogParser sets ModificationKind to
		/// Damage when it is negative and to Heal otherwise.
		/// </summary>
		public float Modification { get; set; }
		public ModificationKind ModificationKind { get; set; }

		public string Kind { get; set; }
		/// <summary>
		/// Hit zone number read after "HitZone" on the Target line, e.g. 0.
		/// </summary>
		public int Target { get; set; }

		public DamageInfo Psi { get; set; }
		public DamageInfo Shield { get; set; }
		public DamageInfo Armor { get; set; }
		public DamageInfo Skill { get; set; }
	}

	public class DamageInfo
	{
		public float Damage { get; set; }
		public float Reduction { get; set; }
		public float Percentage { get; set; }
	}

	public class CharacterSystem
	{
		public float PsiPool { get; set; }
		public float StaminaPool { get; set; }
		public float Acceleration { get; set; }
		public float Speed { get; set; }
		public float Jump { get; set; }
		public float MinTarget { get; set; }
		public float MaxTarget { get; set; }
		public float TargetSpeed { get; set; }
		public float StaminaGain { get; set; }
		public float PsiGain { get; set; }
	}

	public class CharacterDamageInformation
	{
		/// <summary>
		/// The setters are private, but the objects passed in stay mutable and can be shared with
		/// other events.
		/// </summary>
		public CharacterDamageInformation(string name, CharacterDamage damage, CharacterSystem system)
		{
			this.Name = name;
			this.Damage = damage;
			System = system;
		}

		public string Name { get; private set; }

		public CharacterDamage Damage { get; private set; }

		public CharacterSystem System { get; private set; }
	}
}
