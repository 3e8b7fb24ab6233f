/*
 * Carries one reading from DamageLogParser to its event handlers; the constructor sets every value
 * and the setters are private.
 */
namespace taltaTro.Hurricane.Games.Neocron.Parser
{
	public class ExternalDamageInformation
	{
		public ExternalDamageInformation(string attacker, int weaponId, float damageFactor, float energyValue, float effectValue, string damageCause, string damageType, string damageKind, DamageOverTime damageOverTime, InstantDamage instantDamage)
		{
			Attacker = attacker;
			WeaponId = weaponId;
			DamageFactor = damageFactor;
			EnergyValue = energyValue;
			EffectValue = effectValue;
			DamageCause = damageCause;
			DamageType = damageType;
			DamageKind = damageKind;
			DamageOverTime = damageOverTime;
			InstantDamage = instantDamage;
		}

		public string Attacker
		{
			get;
			private set;
		}

		public int WeaponId
		{
			get;
			private set;
		}

		public float DamageFactor
		{
			get;
			private set;
		}

		public float EnergyValue
		{
			get;
			private set;
		}

		public float EffectValue
		{
			get;
			private set;
		}

		public string DamageCause
		{
			get;
			private set;
		}

		public string DamageType
		{
			get;
			private set;
		}

		/// <summary>
		/// Text before the colon of the latest INS or DOT line in the chunk, e.g. "DOT - FUL", or
		/// empty if none has been read yet.
		/// </summary>
		public string DamageKind
		{
			get;
			private set;
		}

		/// <summary>
		/// The parser keeps writing into this object while it reads the rest of the same chunk, so
		/// its values can change after the event.
		/// </summary>
		public DamageOverTime DamageOverTime
		{
			get;
			private set;
		}

		public InstantDamage InstantDamage
		{
			get;
			private set;
		}
	}
}
