/*
 * Stores a matrix as a two-dimensional double array and exposes it through both a flat index and a
 * row/column index. The row count, column count and Length are fixed at construction. Only element
 * values change, through the indexers or a modifiable enumerator.
 */
using BelviLix.AutoDesign.Math.Enumerator;
using BelviLix.AutoDesign.Math.Extensions;
using BelviLix.AutoDesign.Math.Interfaces.Enumerator;
using BelviLix.AutoDesign.Math.Interfaces.Models;
using System.Collections;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Math.Models;

/// <summary>
/// Default model implementation for <see cref="IMatrix"/>.
/// </summary>
public class Matrix : IMatrix
{
    public Matrix(int rowCount, int columnCount)
    {
        RowCount = rowCount;
        ColumnCount = columnCount;
        Length = RowCount * ColumnCount;

        Values = new double[RowCount, ColumnCount];
    }

    /// <summary>
    /// Keeps the caller's array itself rather than a copy, so later writes on either side are seen
    /// by both.
    /// </summary>
    public Matrix(double[,] values)
    {
        RowCount = values.GetLength(0);
        ColumnCount = values.GetLength(1);
        Length = RowCount * ColumnCount;
        Values = values;
    }

    /// <inheritdoc />
    public int RowCount { get; }

    /// <inheritdoc />
    public int ColumnCount { get; }

    /// <inheritdoc />
    public int Length { get; }

    /// <summary>
    /// Double index 2d array.
    /// </summary>
    protected double[,] Values { get; set; }

    /// <inheritdoc />
    public double[] GetRow(int index)
    {
        return Values.GetRow(index);
    }

    /// <inheritdoc />
    public double[] GetColumn(int index)
    {
        return Values.GetColumn(index);
    }

    /// <inheritdoc />
    public double this[int index]
    {
        // The flat index walks along rows first. In a 2 x 3 matrix, index 4 gives row 4 / 3 = 1
        // and column 4 % 3 = 1.
        get => Values[index / ColumnCount, index % ColumnCount];
        set => Values[index / ColumnCount, index % ColumnCount] = value;
    }

    /// <inheritdoc />
    public double this[int rowIndex, int columnIndex]
    {
        get => Values[rowIndex, columnIndex];
        set => Values[rowIndex, columnIndex] = value;
    }

    /// <inheritdoc />
    public double[] ToArray()
    {
        return Values.ToOneDimension();
    }

    /// <inheritdoc />
    public double[,] ToArray2()
    {
        // Returns an independent copy, so callers can edit it without touching this matrix.
        return (double[,])Values.Clone();
    }

    /// <inheritdoc />
    public IArray2Enumerator<double> GetEnumerator(bool allowModifications)
    {
        return new Array2Enumerator<double>(Values, allowModifications);
    }

    /// <inheritdoc />
    public IEnumerator<double> GetEnumerator()
    {
        // Plain enumeration is read-only; pass true to the other overload to write elements
        // through the enumerator.
        return GetEnumerator(false);
    }

    /// <inheritdoc />
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <inheritdoc />
    public override string ToString()
    {
        return Values.ToMatrixString();
    }
}
