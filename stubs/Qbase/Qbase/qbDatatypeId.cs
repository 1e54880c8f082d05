// Stand-in for the Qbase library's qbDatatypeId: the data types an attribute iterator reports.
namespace Qbase
{
    public enum qbDatatypeId
    {
        QB_QDT_UNKNOWN = 0,
        QB_QDT_IGNORE,
        QB_QDT_TABLE,
        QB_QDT_PARTCLASS,
        QB_QDT_RECTABLE,
        QB_QDT_STRUCT,
        QB_QDT_DOUBLE,
        QB_QDT_FLOAT,
        QB_QDT_INT,
        QB_QDT_SHORT,
        QB_QDT_BYTE,
        QB_QDT_STRING
    }
}
