/*
 * Plain holder for operating system name, platform id, version, service pack and culture.
 */
using BelviLix.AutoDesign.Common.Interfaces.Models;
using System;
using System.Globalization;

namespace BelviLix.AutoDesign.Common.Models
{
    public class OSInfo : IOSInfo 
    {
        public string Name { get; set; }
        public string PlatformID { get; set; }
        public Version Version { get; set; }
        public string ServicePack { get; set; }
        public CultureInfo Culture { get; set; }
    }
}
