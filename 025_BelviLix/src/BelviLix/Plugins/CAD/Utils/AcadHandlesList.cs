// A list of drawing handles (hex text), kept and written as the add-on's space-separated part lists.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BelviLix.Plugins.CAD.Utils
{
    public class AcadHandlesList : List<string>
    {
        public AcadHandlesList()
        {
        }

        /// <summary>Reads a space-separated handle list, e.g. "1A2 1A3".</summary>
        public AcadHandlesList(string handlesString)
        {
            AddRange((handlesString ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public AcadHandlesList(IEnumerable<string> handles)
        {
            AddRange(handles);
        }

        public void Add(AcadHandlesList handles) => AddRange(handles);

        /// <summary>The handles joined with spaces.</summary>
        public string GetAcadHandlesString() => string.Join(" ", this);

        /// <summary>The handles as a plain list.</summary>
        public List<string> GetHandlesList() => new List<string>(this);

        /// <summary>
        /// True for a handle of a drawing object: non-empty hex text other than 0. The add-on
        /// writes "0" for an open end and "" when nothing is there.
        /// </summary>
        public static bool IsRealAcadHandle(string handle)
        {
            return long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long value) && value != 0;
        }
    }
}
