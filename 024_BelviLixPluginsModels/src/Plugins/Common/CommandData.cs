// A command of the customer's plug-in, listed in CustomerData.Commands.
namespace BelviLix.Plugins.Common
{
    public class CommandData
    {
    }
}
