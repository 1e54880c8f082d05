using System.Collections.Generic;
using DalneNex.Connect.Common.Data;

namespace DalneNex.Connect.Common.Interfaces
{
    /// <summary>A manufacturer module that the platform application loads and keeps up to date with the feature infos.</summary>
    public interface IConnectModule
    {
        string Key { get; }

        bool IsLoaded { get; }

        bool IsRibbonTabVisible();

        bool TryUpdateModuleFeaturesAndUI(List<ConnectFeatureInfo> featureInfos);
    }

    /// <summary>Marks the command classes that the feature hub registers by their feature info.</summary>
    public interface IConnectFeature
    {
    }
}
