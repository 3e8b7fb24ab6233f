namespace taltaTro.Hurricane.Games.Neocron.Parser
{
    using System;

    /// <summary>
    /// Damage log parser scoped to a single character, switched with ChangeCharacter.
    /// </summary>
    public interface ICharacterDamageLogParser
    {
        /// <summary>
        /// Called when [damage log update].
        /// </summary>
        event CharacterDamageLogParser.CharDamageLogUpdate OnCharDamageLogUpdate;
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Changes the character.
        /// </summary>
        /// <param name="characterName">Name of the character.</param>
        void ChangeCharacter(String characterName);
    }
}
