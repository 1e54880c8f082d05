/*
 * Loads environment parameters either from a file path or from content already held in memory.
 */
using UnderfloorHeating.Common.Models;
using System;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IViewerParameterReader
    {
        Ufh2DEnvParameters ReadParametersFromFile(String filePath);
        Ufh2DEnvParameters ReadParametersFromContent(string _content);
    }
}
