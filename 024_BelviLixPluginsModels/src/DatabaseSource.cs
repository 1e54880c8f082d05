// Where a product's database comes from: a stream handed in by the configurator, a local file, or the default database.
namespace BelviLix.Plugins.Models
{
    public enum DatabaseSource
    {
        LocalFile,
        Stream,
        DefaultQpdDatabase,
        SourceDatabaseStream
    }

    public interface IDatabaseSource
    {
        DatabaseSource GetDatabaseSource();
    }

    /// <summary>The temporary product database a product is written to before it is added to the project.</summary>
    public class TempDatabaseDataSource
    {
    }

    public interface ITempDatabaseDataSource
    {
        TempDatabaseDataSource GetTempDatabaseDataSource();
    }
}
