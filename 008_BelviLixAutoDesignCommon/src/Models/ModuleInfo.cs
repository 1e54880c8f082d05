/*
 * Describes a module loaded from an assembly. It takes the name and version from the assembly,
 * keeps the module abbreviation, and derives the software abbreviation from the parent app type.
 * After the parameterless constructor, the get-only Assembly, Name and Version stay null.
 */
using System.Reflection;
using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;

namespace BelviLix.AutoDesign.Common.Models
{
    public class ModuleInfo : IModuleInfo 
    {
        public ModuleInfo() { }


        public ModuleInfo(Assembly assembly, string moduleAbbr, AppType parentType)
        {
            Assembly = assembly;

            // A null assembly throws NullReferenceException here.
            var asmName = Assembly.GetName();
            Name = asmName.Name;
            Version = asmName.Version;
            ModuleAbbreviation = moduleAbbr;

            SoftwareType = parentType;
            SoftwareAbbreviation = parentType.ToAbbreviation();  
        }


        #region Auto-initialized

        public Assembly Assembly { get; }
        public string Name { get; }
        public Version Version { get; }

        public string ModuleAbbreviation { get; set; }
        public string SoftwareAbbreviation { get; set; }

        public AppType SoftwareType { get; set; }

        #endregion
    }
}
