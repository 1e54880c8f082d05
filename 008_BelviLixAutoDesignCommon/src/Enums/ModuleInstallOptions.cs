/*
 * Install option flags. None is 0 and the one option is 1, so a new option must be 2.
 */
using System;

namespace BelviLix.AutoDesign.Common.Enums
{
    [Flags]
    public enum ModuleInstallOptions
    {
        None,
        LegacyUFHServicePerformanceTrace,
    }
}
