using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DalneNex.Connect.Common.Data;

namespace DalneNex.Connect.Common
{
    /// <summary>
    /// Base of a manufacturer module: loads its settings and keeps the list of its features (the
    /// command classes with a static FeatureInfo), which ApplyChanges updates from the feature infos.
    /// </summary>
    public abstract class ConnectModuleBase
    {
        public const string FeatureInfoPropertyName = "FeatureInfo";

        protected List<Type> Features { get; } = new List<Type>();

        public virtual string Key { get; protected set; }

        /// <summary>True when the module runs on its own, without a platform application that loads it.</summary>
        public bool IsStandalone => !GALSARENPlatformAppBase.IsCreated;

        public bool IsLoaded { get; protected set; }

        public abstract void LoadModule<T>(bool checkForUpdates, out T appSettings, params object[] parameters) where T : CommonSettings;

        protected void InitializeFeatureListForModule<T>(Assembly assembly)
        {
            Features.Clear();
            Features.AddRange(GetLoadableTypes(assembly).Where(t => IsFeatureClass(t, typeof(T))));
        }

        /// <summary>A concrete class of the feature type; a class whose members cannot be loaded here is none.</summary>
        internal static bool IsFeatureClass(Type type, Type featureType)
        {
            try
            {
                return type.IsClass && !type.IsAbstract && featureType.IsAssignableFrom(type);
            }
            catch (Exception e) when (e is TypeLoadException || e is System.IO.FileNotFoundException)
            {
                return false;
            }
        }

        internal static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>The static feature info of a feature class, or null.</summary>
        public static ConnectFeatureInfo GetFeatureInfo(Type featureType, string propertyName = FeatureInfoPropertyName)
        {
            return featureType.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as ConnectFeatureInfo;
        }

        /// <summary>Copies the state of each feature info onto the module's feature of the same key.</summary>
        public void ApplyChanges(List<ConnectFeatureInfo> featureInfos)
        {
            if (featureInfos == null)
                return;
            foreach (var type in Features)
            {
                var info = GetFeatureInfo(type);
                var changed = info == null ? null : featureInfos.FirstOrDefault(f => f != null && f.Key == info.Key);
                if (changed == null)
                    continue;
                info.IsEnabled = changed.IsEnabled;
                info.IsVisible = changed.IsVisible;
                info.ModuleKey = changed.ModuleKey ?? info.ModuleKey;
                info.FeatureName = changed.FeatureName ?? info.FeatureName;
                info.FeatureStackKey = changed.FeatureStackKey ?? info.FeatureStackKey;
                info.IconUrl = changed.IconUrl ?? info.IconUrl;
                info.UseBelviLixDialogs = changed.UseBelviLixDialogs ?? info.UseBelviLixDialogs;
            }
        }

        public abstract bool IsRibbonTabVisible();

        public abstract bool TryUpdateModuleFeaturesAndUI(List<ConnectFeatureInfo> featureInfos);
    }
}
