namespace taltaTro.Hurricane.Games.Neocron.NCON
{
    using System;

    /// <summary>
    /// Externally Loadable Interface for the Shared Memory of Neocron
    /// </summary>
    public interface INconInterface
    {
        /// <summary>
        /// Sends the text message.
        /// </summary>
        /// <param name="textMessage">The text message.</param>
        void SendTextMessage(String textMessage);

        /// <summary>
        /// Sets the color used for text sent through this interface.
        /// </summary>
        void SendTextColor(System.Drawing.Color color);

        /// <summary>
        /// Reads the character information.
        /// </summary>
        /// <returns>CharacterInformation.</returns>
        CharacterInformation RequestCharacterInformation();
    }
}
