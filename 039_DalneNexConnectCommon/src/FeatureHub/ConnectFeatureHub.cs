using System;
using System.Collections.Generic;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Enums;
using RenriRix.Data;
using RenriRix.Enums;
using RenriRix.Handlers;

namespace DalneNex.Connect.Common.FeatureHub
{
    /// <summary>
    /// Keeps the features of the loaded modules by key and runs a feature's steps when it reports
    /// its start: pre-operation, operation and post-operation, each only after the one before
    /// succeeded, while the feature is the active one for the metrics.
    /// </summary>
    public static class ConnectFeatureHub
    {
        private static readonly Dictionary<string, Type> features = new Dictionary<string, Type>();

        public static bool IsInitialized { get; private set; }

        public static IReadOnlyDictionary<string, Type> Features => features;

        public static void Initialize(IEnumerable<Type> featureTypes, string featureInfoPropertyName)
        {
            foreach (var type in featureTypes)
            {
                var info = ConnectModuleBase.GetFeatureInfo(type, featureInfoPropertyName);
                if (info?.Key != null)
                    features[info.Key] = type;
            }
            if (!IsInitialized)
                ConnectFeatureBase.FeatureInvoked += OnFeatureInvoked;
            IsInitialized = true;
        }

        private static void OnFeatureInvoked(object sender, FeatureInvokeEventArgs args)
        {
            if (args.Step != FeatureStep.Start || !(sender is ConnectFeatureBase feature))
                return;
            var info = feature.Info;
            using (var handler = new ControllerFeatureHandler(new FeatureData { Key = info.Key, ModuleKey = info.ModuleKey, FeatureName = info.FeatureName, IsEnabled = info.IsEnabled, IsVisible = info.IsVisible }))
            {
                var ok = feature.TryStartPreOperation() && feature.TryStartOperation() && feature.TryStartPostOperation();
                handler.Status = ok ? FunctionEndStatus.Success : FunctionEndStatus.Failed;
            }
        }
    }
}
