namespace BelviLix.AutoDesign.Feedback.Interfaces
{
    /// <summary>
    /// Exposes encryption methods for feedback content 
    /// </summary>
    public interface IFeedbackContentCryptographyService
    {
        /// <summary>
        /// Encrypts given object's content
        /// </summary>
        string Encrypt(object obj);

        /// <summary>
        /// Encrypts given string's content
        /// </summary>
        string Encrypt(string str);
    }
}
