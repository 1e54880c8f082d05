/*
 * Writes environment parameters out as a JSON string or saves them to a file.
 */
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IViewerParameterWriter
    {
        string ToJson(Ufh2DEnvParameters parameters);

        void SaveToFile(Ufh2DEnvParameters parameters, string fileName);
    }
}
