// A product that reports its product and custom class to the usage statistics.
namespace BelviLix.Plugins.Statistics
{
    public interface IStatistics
    {
        string StatisticsProductClass();
        string StatisticsCustomClass();
    }
}
