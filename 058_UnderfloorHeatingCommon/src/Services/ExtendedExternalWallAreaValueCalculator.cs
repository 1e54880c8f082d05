/*
 * Turns an external-wall cell value into values for the surrounding extended levels, from 1
 * through the requested width. The values fade either by equal steps or by a fixed multiplier per
 * level. A non-positive width or value gives an empty map, and an unhandled fading type throws.
 */
using System;
using System.Collections.Generic;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using MoreLinq;
using UnderfloorHeating.Common.Interfaces;

namespace UnderfloorHeating.Common.Services
{
    public class ExtendedExternalWallAreaValueCalculator : IExtendedExternalWallAreaValueCalculator
    {
        // Cell values fading drop factors, determining how fast the walls values drop around the starting extended area.
        private readonly Dictionary<FadingValueType, double> _dropFactors = new Dictionary<FadingValueType, double>
        {
            { FadingValueType.LowDrop, 0.15 },
            { FadingValueType.MediumDrop, 0.5 },
            { FadingValueType.HighDrop, 0.75 },
            { FadingValueType.MediumLowDrop, 0.25 },
            { FadingValueType.NoDrop, 1.0 }
        };
        public Dictionary<int, double> CalculateLevelValues(
            TravelingSalesManGrid2D grid,
            int extendedExternalWallArea,
            int externalWallCellValue,
            FadingValueType fadingType)
        {
            var result = new Dictionary<int, double>();
            if (extendedExternalWallArea <= 0 || externalWallCellValue <= 0)
            {
                return result;
            }

            var cellValue = (double)externalWallCellValue;

            switch (fadingType)
            {
                case FadingValueType.Linear:
                {
                    // Linear fading means equal value reductions.
                    var valueReduction = externalWallCellValue / (extendedExternalWallArea + 1);
                    // The step uses integer division, and level 1 already starts one step below
                    // the wall value. Value 100 with width 3 gives step 25 and levels 75, 50, 25;
                    // value 10 gives a truncated step of 2 and levels 8, 6, 4.
                    cellValue -= valueReduction;
                    for (var level = 1; level <= extendedExternalWallArea; level++)
                    {
                        result[level] = cellValue;
                        cellValue -= valueReduction;
                    }

                    break;
                }
                case FadingValueType.LowDrop:
                case FadingValueType.MediumDrop:
                case FadingValueType.HighDrop:
                case FadingValueType.MediumLowDrop:
                case FadingValueType.NoDrop:
                    // Level n gets value × factor^n, so 100 with MediumDrop over 3 levels gives
                    // 50, 25, 12.5, and NoDrop repeats the wall value on every level.
                    var dropFactor = _dropFactors[fadingType];
                    cellValue *= dropFactor;
                    for (var level = 1; level <= extendedExternalWallArea; level++)
                    {
                        result[level] = cellValue;
                        cellValue *= dropFactor;
                    }

                    break;
                default:
                    // Linear has no entry in the drop-factor table, so only the listed types reach
                    // that lookup; any other enum value ends here.
                    throw new ArgumentOutOfRangeException(nameof(fadingType), fadingType, null);
            }

            return result;
        }
    }
}
