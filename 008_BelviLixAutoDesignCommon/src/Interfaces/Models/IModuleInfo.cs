/*
 * Describes a module: its assembly, name and version, its own abbreviation, and its software's
 * abbreviation and app type.
 */
using BelviLix.AutoDesign.Common.Enums;
using System;
using System.Reflection;

namespace BelviLix.AutoDesign.Common.Interfaces.Models
{
    public interface IModuleInfo
    {
        Assembly Assembly { get; }
        string Name { get; }
        Version Version { get; }
        string ModuleAbbreviation { get; }
        string SoftwareAbbreviation { get; }
        AppType SoftwareType { get; }
    }
}
