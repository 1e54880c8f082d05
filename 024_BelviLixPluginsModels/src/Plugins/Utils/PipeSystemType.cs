using System;

namespace BelviLix.Plugins.Utils
{
	/// <summary>
	/// NONE is 0x1, not 0, so combining values with bitwise OR keeps NONE as its own distinct
	/// bit.
	/// </summary>
	[Flags]
	public enum PipeSystemType
	{
		NONE = 0x1,
		COOLING = 0x2,
		HEATING = 0x4,
		BOTH = 0x8,
		// Project system kinds read from the add-on: chilled water, and heating with supply warmer
		// (HHD) or not warmer (HHS) than return.
		CHW = 0x10,
		HHD = 0x20,
		HHS = 0x40,
		// Kinds the plug-ins' system lists and dialogs select by.
		SYSTYPE_NONE = 0x80,
		SYSTYPE_EMPTY = 0x100,
		SYSTYPE_BTYPE = 0x200,
		SYSTYPE_HEATING_SUPPLY = 0x400,
		PipingCWS = 0x800,
		PipingHWS = 0x1000,
		PipingColdWater = 0x2000,
		PipingHotWater = 0x4000,
		PipingCondensate = 0x8000,
		ColdWaterReturn = 0x10000,
		HotWaterReturn = 0x20000,
		Supply = 0x40000,
		Return = 0x80000,
		Both = 0x100000,
		Heating = 0x200000,
		Undefined = 0x400000,
		ductType = 0x800000
	};
}
