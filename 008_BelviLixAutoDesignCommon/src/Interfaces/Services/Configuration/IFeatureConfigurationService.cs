/*
 * Looks up feature settings by key or lists all of them. The generic forms return the caller's
 * type, which must implement the feature interface and have a parameterless constructor.
 */
using BelviLix.AutoDesign.Common.Interfaces.Models;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Common.Interfaces.Services.Configuration
{
    public interface IFeatureConfigurationService
    {
        IFeatureConfiguration GetFeature(string key);
        T GetFeature<T>(string key) where T : IFeatureConfiguration, new();

        List<IFeatureConfiguration> GetFeatures();
        List<T> GetFeatures<T>() where T : IFeatureConfiguration, new();
    }
}
