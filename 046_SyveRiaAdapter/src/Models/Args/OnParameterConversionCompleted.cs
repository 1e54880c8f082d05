/*
 * Event data that pairs the MAD parameter with its converted legacy form, typed only as object;
 * both are set once in the constructor.
 */
using BelviLix.AutoDesign.Models.Interfaces;
using System;

namespace SyveRia.Adapter.Models.Args
{
    public class OnParameterConversionCompleted : EventArgs
    {
        public OnParameterConversionCompleted(IMADParameter madParam, object legacyParam)
        {
            OriginalParameter = madParam;
            LegacyParameter = legacyParam;
        }

        public IMADParameter OriginalParameter { get; }

        public object LegacyParameter { get; }
    }
}
