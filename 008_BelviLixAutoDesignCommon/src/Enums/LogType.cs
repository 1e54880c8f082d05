/*
 * Log outputs: plain or encrypted text files, plain or encrypted JSON files, or telemetry.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum LogType
    {
        None,
        TxtFile,
        EncryptedTxtFile,
        JsonFile,
        EncryptedJsonFile,
        Telemetry,
    }
}
