using System.Runtime.InteropServices;

namespace PelsaVik
{
    /// <summary>
    /// The add-on's automation interface of API 201104, as MagiCOM calls it: part attributes by
    /// XPath-like strings, and XML command documents. Each call returns a code, negative on
    /// failure, with the error text from getLastError.
    /// </summary>
    [ComImport]
    [Guid("3f1b7c22-5d0e-4a6b-9a43-0c2e7f5d8b11")]
    public interface IBelviLix201104
    {
        int getVersion();
        string getLastError();
        int getPartAtt(string partHandle, string attName, out string attrValue);
        int setPartAtt(string partHandle, string attName, string attrValue);
        int getPartAttPoint(string partHandle, string attName, out double x, out double y, out double z);
        int setPartAttPoint(string partHandle, string attName, double x, double y, double z);
        int getPartAttDouble(string partHandle, string attName, out double attrValue);
        int setPartAttDouble(string partHandle, string attName, double attrValue);
        int createPart(string xmlParams, out string partHandle);
        int selectPart(string xmlParams, out string handleList);
        int createConnectionStub(string xmlParams, out string partHandle);
        int setBinVariableSize(int index, int sizeInBytes);
        int setBinVariableData(int index, int offsetInBytes, string hexData);
        int freeBinVariable(int index);
        int manageProductData(string xmlParams);
        int erasePart(string xmlParams);
        int movePart(string xmlParams);
        int manageCalculationDatabase(string xmlParams, out string xmlResults);
        int selectProduct(string xmlParams);
        int calculate(string xmlParams);
    }
}
