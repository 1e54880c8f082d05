/*
 * Translates the running AutoCAD major and minor version numbers into a release name for
 * telemetry, checking each known pair in turn.
 */
using System;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace MagiSN
{
	public class Utils
	{
		public static string AcadName()
		{
			// Both numbers must match a listed pair. For example, major 24 with minor 1 returns
			// "AutoCAD 2022", while major 24 with minor 3 matches nothing.
			int major = AcadApp.Version.Major;
			int minor = AcadApp.Version.Minor;

			if (major == 15 && minor == 2) return "AutoCAD 2002";
			if (major == 16 && minor == 0) return "AutoCAD 2004";
			if (major == 16 && minor == 1) return "AutoCAD 2005";
			if (major == 16 && minor == 2) return "AutoCAD 2006";
			if (major == 17 && minor == 0) return "AutoCAD 2007";
			if (major == 17 && minor == 1) return "AutoCAD 2008";
			if (major == 17 && minor == 2) return "AutoCAD 2009";
			if (major == 18 && minor == 0) return "AutoCAD 2010";
			if (major == 18 && minor == 1) return "AutoCAD 2011";
			if (major == 18 && minor == 2) return "AutoCAD 2012";
			if (major == 19 && minor == 0) return "AutoCAD 2013";
			if (major == 19 && minor == 1) return "AutoCAD 2014";
			if (major == 20 && minor == 0) return "AutoCAD 2015";
			if (major == 20 && minor == 1) return "AutoCAD 2016";
			if (major == 21 && minor == 0) return "AutoCAD 2017";
			if (major == 22 && minor == 0) return "AutoCAD 2018";
			if (major == 23 && minor == 0) return "AutoCAD 2019";
			if (major == 23 && minor == 1) return "AutoCAD 2020";
			if (major == 24 && minor == 0) return "AutoCAD 2021";
			if (major == 24 && minor == 1) return "AutoCAD 2022";
			if (major == 24 && minor == 2) return "AutoCAD 2023";

			// Versions outside the table, whether older or newer, yield null, which Telemetry
			// passes on unchanged as AcadName.
			return null;
		}
	}
}
