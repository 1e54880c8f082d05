// The plug-ins' own error, raised with a message for the user.
namespace BelviLix.Plugins
{
    public class ApplicationException : System.Exception
    {
        public ApplicationException(string message)
            : base(message)
        {
        }
    }
}
