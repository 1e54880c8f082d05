// Stand-in for the Qbase library's CQbRecord: a record buffer that carries one record from one database to another.
namespace Qbase
{
    /// <summary>Filled by CQbaseFile.copyRecTo and stored by CQbaseFile.copyRecFrom.</summary>
    public class CQbRecord
    {
        internal QbRecord Record { get; set; }

        /// <summary>Empties the buffer.</summary>
        public void reset()
        {
            Record = null;
        }
    }
}
