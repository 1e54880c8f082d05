using BelviLix.AutoDesign.Math.Interfaces.Enumerator;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Math.Interfaces.Models
{
    /// <summary>
    /// Defines a matrix.
    /// </summary>
    public interface IMatrix : IEnumerable<double>
    {
        /// <summary>
        /// Gets the amount of rows.
        /// </summary>
        int RowCount { get; }

        /// <summary>
        /// Gets the amount of columns.
        /// </summary>
        int ColumnCount { get; }

        /// <summary>
        /// Gets the total number of elements in all dimensions.
        /// </summary>
        int Length { get; }

        /// <summary>
        /// Returns the elements of the row at this index.
        /// </summary>
        double[] GetRow(int index);

        double[] GetColumn(int index);

        /// <summary>
        /// Reads or writes an element by a single position, without a row and column index.
        /// </summary>
        double this[int index] { get; set; }

        /// <summary>
        /// Gets or sets the element at the specified position. In C#, this property is the indexer for the <see cref="IMatrix"/> class.
        /// </summary>
        /// <param name="rowIndex">The index of element to get or set at row index.</param>
        /// <param name="columnIndex">The index of element to get or set at column index.</param>
        /// <returns>The element at the specified postion.</returns>
        double this[int rowIndex, int columnIndex] { get; set; }

        /// <summary>
        /// Converts this <see cref="IMatrix"/> into an array of <see cref="double"/>.
        /// </summary>
        /// <returns>This class in the form of the array of <see cref="double"/>.</returns>
        double[] ToArray();

        /// <summary>
        /// Converts this <see cref="IMatrix"/> into a two-dimensional array of <see cref="double"/>.
        /// </summary>
        /// <returns>This class in the form of the two-dimensional array of <see cref="double"/>.</returns>
        double[,] ToArray2();

        /// <summary>
        /// When allowModifications is false, setting Current through the enumerator throws.
        /// </summary>
        IArray2Enumerator<double> GetEnumerator(bool allowModifications);
    }
}
