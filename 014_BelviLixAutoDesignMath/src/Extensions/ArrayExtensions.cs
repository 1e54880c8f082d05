using System.Collections.Generic;

namespace BelviLix.AutoDesign.Math.Extensions
{
    public static class ArrayExtensions
    {
        private const string VALUESEPARATOR = ", ";
        private const string ROWSEPARATOR = "; \n";

        /// <summary>
        /// Elements are joined with ", " inside "[ " and " ]", so an empty array prints as "[  ]".
        /// </summary>
        public static string ToVectorString<T>(this T[] array) => $"[ {string.Join(VALUESEPARATOR, array)} ]";

        /// <summary>
        /// Rows are joined with "; " plus a newline, so a 2x2 array of 1..4 prints "[ 1, 2 ]; "
        /// then "[ 3, 4 ]" on the next line. Zero rows give an empty string.
        /// </summary>
        public static string ToMatrixString<T>(this T[,] array)
        {
            int rows = array.GetLength(0);
            List<string> rowStrings = new List<string>();
            for (int i = 0; i < rows; i++)
                rowStrings.Add(array.GetRow(i).ToVectorString());

            return string.Join(ROWSEPARATOR, rowStrings);
        }

        /// <summary>
        /// Gets row at <paramref name="rowIndex"/>.
        /// </summary>
        /// <param name="array">The array to get row from.</param>
        /// <param name="rowIndex">Index of row to get.</param>
        /// <returns>Row at <paramref name="rowIndex"/>.</returns>
        public static object[] GetRow(this object[,] array, int rowIndex) => GetRow<object>(array, rowIndex);

        /// <inheritdoc cref="GetRow(object[,], int)"/>
        public static T[] GetRow<T>(this T[,] array, int rowIndex)
        {
            // Dimension 1 is the column count, so the row has one entry per column; an
            // out-of-range rowIndex throws on the first read.
            int size = array.GetLength(1);
            T[] row = new T[size];
            for (int i = 0; i < size; i++)
                row[i] = array[rowIndex, i];
            return row;
        }

        /// <summary>
        /// Gets column at <paramref name="columnIndex"/>.
        /// </summary>
        /// <param name="array">The array to get column from.</param>
        /// <param name="columnIndex">Index of column to get.</param>
        /// <returns>Column at <paramref name="columnIndex"/>.</returns>
        public static object[] GetColumn(this object[,] array, int columnIndex) => GetColumn<object>(array, columnIndex);

        /// <inheritdoc cref="GetColumn(object[,], int)"/>
        public static T[] GetColumn<T>(this T[,] array, int columnIndex)
        {
            // Dimension 0 is the row count; an out-of-range columnIndex throws on the first read.
            int size = array.GetLength(0);
            T[] column = new T[size];
            for (int i = 0; i < size; i++)
                column[i] = array[i, columnIndex];
            return column;
        }

        /// <summary>
        /// Converts this <paramref name="array"/> to a one-dimensional array.
        /// </summary>
        /// <typeparam name="T">Type of array.</typeparam>
        /// <param name="array">The array to convert.</param>
        /// <returns>One-dimensional array of this two-dimensional array.</returns>
        public static T[] ToOneDimension<T>(this T[,] array)
        {
            int rows = array.GetLength(0);
            int columns = array.GetLength(1);
            // The result is row-major: element [r, c] lands at r * columns + c, so for a 2x3 array
            // [1, 2] goes to index 5.
            T[] oneDimension = new T[columns * rows];

            for (int row = 0; row < rows; row++)
                System.Array.Copy(array.GetRow<T>(row), 0, oneDimension, row * columns, columns);

            return oneDimension;
        }
    }
}
