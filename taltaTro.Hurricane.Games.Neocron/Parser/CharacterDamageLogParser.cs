/*
 * Follows one character's log file through a TailParser and turns each new chunk of text into
 * CharacterDamageInformation events. ChangeCharacter builds the path from the name and swaps in a
 * new TailParser, unhooking the old one first. Each chunk is read line by line into one
 * CharacterDamage and one CharacterSystem. An event is raised at every "Results of this target"
 * line and once more after the last line, in both cases only if a handler exists and a non-zero
 * modification was read.
 */
using System.Globalization;
using System.IO;
using taltaTro.Hurricane.Extensions;
using taltaTro.Hurricane.IO.Parser;

namespace taltaTro.Hurricane.Games.Neocron.Parser
{
	public class CharacterDamageLogParser : ICharacterDamageLogParser
	{
		public delegate void CharDamageLogUpdate(CharacterDamageInformation characterDamageInformation);

		private string _characterName;
		public string CharacterName
		{
			get { return _characterName; }
		}

		private readonly string _logPath;
		private TailParser _tailParser;

		public CharacterDamageLogParser(string characterName, string logPath)
		{
			_characterName = characterName;
			_logPath = logPath;
			ChangeCharacter(characterName);
		}

		public void ChangeCharacter(string characterName)
		{
			// For character Runner and log folder logs this gives logs\Runner_00.log on Windows.
			var filename = Path.Combine(_logPath, string.Format("{0}_00.log", characterName));

			if (_tailParser != null)
			{
				// Unhooking keeps the old parser from still delivering chunks to this handler.
				_tailParser.OnChange -= DamageLogParser_OnChange;
			}
			_characterName = characterName;
			// The new parser starts with its own IsEnabled; a value set on the previous one is not
			// copied across.
			_tailParser = new TailParser(filename);
			_tailParser.OnChange += DamageLogParser_OnChange;
		}

		private void DamageLogParser_OnChange(byte[] buffer, string text)
		{
			ProcessCharDamageLogData(text);
		}

		public event CharDamageLogUpdate OnCharDamageLogUpdate;

		public bool IsEnabled
		{
			get { return _tailParser.IsEnabled; }
			set { _tailParser.IsEnabled = value; }
		}

		private void ProcessCharDamageLogData(string data)
		{
			// Created once per chunk, so values carry over from line to line and every event of
			// the chunk gets the same instances.
			var characterSystem = new CharacterSystem();
			var characterDamage = new CharacterDamage
			{
				Kind = string.Empty,
				Armor = new DamageInfo(),
				Psi = new DamageInfo(),
				Shield = new DamageInfo(),
				Skill = new DamageInfo()
			};

			foreach (var splitData in data.Split('\n'))
			{
				var line = splitData;
				// "Character System:" is 17 characters, so this is a case-insensitive prefix
				// match.
				if (splitData.Left(17).ToLower() == "Character System:".ToLower())
				{
					line = splitData.Replace("Character System:".ToUpper(), "");

					// Each call yields 0 unless the line starts with that name; Acceleration and
					// Speed end at a space, MinTarget and MaxTarget at a comma, and the rest at
					// the end of the line.
					characterSystem.Acceleration = GetCharacterSystemValue(line, "Acceleration", " ");
					characterSystem.Speed = GetCharacterSystemValue(line, "Speed", " ");
					characterSystem.Jump = GetCharacterSystemValue(line, "Jump");
					characterSystem.PsiPool = GetCharacterSystemValue(line, "PsiPool");
					characterSystem.StaminaPool = GetCharacterSystemValue(line, "StaminaPool");
					characterSystem.StaminaGain = GetCharacterSystemValue(line, "StaminaGain");
					characterSystem.PsiGain = GetCharacterSystemValue(line, "PsiGain");

					characterSystem.MinTarget = GetCharacterSystemValue(line, "MinTarget", ",");
					characterSystem.MaxTarget = GetCharacterSystemValue(line, "MaxTarget", ",");
					characterSystem.TargetSpeed = GetCharacterSystemValue(line, "TargetSpeed");
				}

				if (line.ToUpper().Contains(" TARGET "))
				{
					// The log uses a dot as the decimal mark whatever the culture.
					characterDamage.Modification = float.Parse(line.Extract("Damage: ", " Target"), CultureInfo.InvariantCulture);
					characterDamage.Kind = line.Extract("Target ", " HitZone");
					// With the sample line below, Modification is -7.80, Kind is
					// "healthBarHWB,HealthBar" and Target is 0.
					characterDamage.Target = int.Parse(line.Extract("HitZone ", " -"));

					//"Damage: -7.80 Target healthBarHWB,HealthBar HitZone 0 - Damage: 3.31"
				}
				// The Psi, Shield, Armor and Skill lines each fill their own DamageInfo using the
				// same three markers.
				if (line.ToUpper().Contains("BY PSI"))
				{
					characterDamage.Psi.Damage = float.Parse(line.Extract("Damage: ", " ("), CultureInfo.InvariantCulture);
					characterDamage.Psi.Reduction = float.Parse(line.Extract("Reduction: ", " -"), CultureInfo.InvariantCulture);
					characterDamage.Psi.Percentage = float.Parse(line.Extract("- ", " Percentage"), CultureInfo.InvariantCulture);
				}
				if (line.ToUpper().Contains("BY SHIELD"))
				{
					characterDamage.Shield.Damage = float.Parse(line.Extract("Damage: ", " ("), CultureInfo.InvariantCulture);
					characterDamage.Shield.Reduction = float.Parse(line.Extract("Reduction: ", " -"), CultureInfo.InvariantCulture);
					characterDamage.Shield.Percentage = float.Parse(line.Extract("- ", " Percentage"), CultureInfo.InvariantCulture);
				}

				if (line.ToUpper().Contains("BY PLAYER ARMOR"))
				{
					characterDamage.Armor.Damage = float.Parse(line.Extract("Damage: ", " ("), CultureInfo.InvariantCulture);
					characterDamage.Armor.Reduction = float.Parse(line.Extract("Reduction: ", " -"), CultureInfo.InvariantCulture);
					characterDamage.Armor.Percentage = float.Parse(line.Extract("- ", " Percentage"), CultureInfo.InvariantCulture);
				}

				if (line.ToUpper().Contains("BY PLAYER SKILLS"))
				{
					characterDamage.Skill.Damage = float.Parse(line.Extract("Damage: ", " ("), CultureInfo.InvariantCulture);
					characterDamage.Skill.Reduction = float.Parse(line.Extract("Reduction: ", " -"), CultureInfo.InvariantCulture);
					characterDamage.Skill.Percentage = float.Parse(line.Extract("- ", " Percentage"), CultureInfo.InvariantCulture);
				}

				// Negative means Damage and zero or positive means Heal, so -7.80 gives Damage.
				characterDamage.ModificationKind = characterDamage.Modification < 0 ? ModificationKind.Damage : ModificationKind.Heal;

				if (line.ToUpper().Contains("Results of this target".ToUpper()))
				{
					if (OnCharDamageLogUpdate != null && characterDamage.Modification != 0)
						OnCharDamageLogUpdate(new CharacterDamageInformation(_characterName, characterDamage, characterSystem));
				}
			}
			// Raising again after the loop means a chunk with a Target line but no Results line
			// still produces an event.
			characterDamage.ModificationKind = characterDamage.Modification < 0 ? ModificationKind.Damage : ModificationKind.Heal;
			if (OnCharDamageLogUpdate != null && characterDamage.Modification != 0)
				OnCharDamageLogUpdate(new CharacterDamageInformation(_characterName, characterDamage, characterSystem));
		}

		private static float GetCharacterSystemValue(string splitData, string searchString)
		{
			return GetCharacterSystemValue(splitData, searchString, string.Empty);
		}

		/// <summary>
		/// Matching is a case-insensitive prefix test; a line that starts with another name returns
		/// 0.0f.
		/// </summary>
		private static float GetCharacterSystemValue(string splitData, string searchString, string terminationString)
		{
			if (splitData.Left(searchString.Length).ToUpper() == searchString.ToUpper())
			{
				var value = splitData.Extract(searchString.ToUpper(), terminationString);
				return float.Parse(value, CultureInfo.InvariantCulture);
			}
			return 0.0f;
		}
	}
}
