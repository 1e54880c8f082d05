// The hood configurator's connection module: the web operation that returns the hood to insert.
using System;
using System.Collections.Generic;
using BelviLix.Plugins.Application.ConnectionModule;

namespace BelviLix.Plugins.Application.Hood
{
    public abstract class HoodConnectionModule : BaseConnectionModule
    {
        /// <summary>The hood configured for the given supply and extract systems (id, name), or null.</summary>
        public abstract BelviLix.Plugins.Models.Hood.Hood StartInsertOperation(Version pluginVersion, string applicationName, Dictionary<long, string> supplySystems, Dictionary<long, string> extractSystems);
    }
}
