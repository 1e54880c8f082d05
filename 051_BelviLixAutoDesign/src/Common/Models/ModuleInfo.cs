/*
 * Describes a loaded module by reading its name and version from its assembly and tagging it with
 * its own abbreviation and its parent application's type and abbreviation.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using System;
using System.Reflection;


namespace BelviLix.AutoDesign.Common.Models
{
    internal class ModuleInfo : IModuleInfo
    {
        /// <summary>
        /// Leaves Assembly, Name and Version null, and as get-only properties they cannot be set
        /// afterwards.
        /// </summary>
        public ModuleInfo()
        {

        }

        public ModuleInfo(Assembly assembly, string moduleAbbr, AppType parentType)
        {
            Assembly = assembly;
            var assemblyName = Assembly.GetName();
            Name = assemblyName.Name;
            Version = assemblyName.Version;
            ModuleAbbreviation = moduleAbbr;

            SoftwareType = parentType;
            // Both values derive from parentType, so they agree at construction; their setters can
            // later change them independently.
            SoftwareAbbreviation = parentType.ToAbbreviation();
        }

        public Assembly Assembly { get; }
        public string Name { get; }
        public Version Version { get; }
        public string ModuleAbbreviation { get; set; }
        public string SoftwareAbbreviation { get; set; }
        public AppType SoftwareType { get; set; }
    }
}
