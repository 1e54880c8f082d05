/*
 * Mutable snapshot of operating-system details: name, platform id, version, service pack and
 * culture, exposed through IOSInfo.
 */
using BelviLix.AutoDesign.Common.Interfaces.Models;
using System;
using System.Globalization;


namespace BelviLix.AutoDesign.Common.Models
{
    internal class OSInfo : IOSInfo
    {
        public string Name { get; set; }
        public string PlatformID { get; set; }
        public Version Version { get; set; }
        public string ServicePack { get; set; }
        public CultureInfo Culture { get; set; }
    }
}
