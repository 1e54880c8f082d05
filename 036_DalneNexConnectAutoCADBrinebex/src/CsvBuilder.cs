/*
 * Accumulates semicolon-separated text; NextRow replaces the trailing semicolon of the current row
 * with a line break.
 */
using System;
using System.Text;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    public class CsvBuilder
    {
        private readonly StringBuilder stringBuilder;

        public CsvBuilder()
        {
            stringBuilder = new StringBuilder();
        }

        public string Result => stringBuilder.ToString();

        public void Column(string value)
        {
            stringBuilder.Append(value + ";");
        }

        public void NextRow()
        {
            // Assumes a Column call since the last row; on an empty builder this Remove throws.
            stringBuilder.Remove(stringBuilder.Length - 1, 1);
            stringBuilder.Append(Environment.NewLine);
        }
    }
}
