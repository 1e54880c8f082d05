// Host (AutoCAD) version and language, as MagiComUtils reports them in the platform settings.
using System;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace BelviLix.Plugins.CAD.Utils
{
    public static class ACADUtils
    {
        /// <summary>The release year of the running host, e.g. version 24.1 gives 2022; 0 for an unknown version.</summary>
        public static int GetAutoCADYear()
        {
            Version v = Application.Version;
            switch (v.Major)
            {
                case 18: return 2010 + v.Minor;
                case 19: return 2013 + v.Minor;
                case 20: return 2015 + v.Minor;
                case 21: return 2017;
                case 22: return 2018;
                case 23: return 2019 + v.Minor;
                case 24: return 2021 + v.Minor;
                case 25: return 2025 + v.Minor;
                default: return 0;
            }
        }

        /// <summary>The first fieldCount parts of the host version joined by separator, e.g. "24.1.0".</summary>
        public static string GetAutoCADVersionString(int fieldCount, char separator)
        {
            Version v = Application.Version;
            int[] parts = { v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0) };
            return string.Join(separator.ToString(), parts.Take(Math.Min(Math.Max(fieldCount, 1), 4)));
        }

        /// <summary>The two-letter language code of the host product's language, e.g. "en".</summary>
        public static string GetAutoCadLanguage()
        {
            return new CultureInfo(SystemObjects.DynamicLinker.ProductLcid).TwoLetterISOLanguageName;
        }
    }
}
