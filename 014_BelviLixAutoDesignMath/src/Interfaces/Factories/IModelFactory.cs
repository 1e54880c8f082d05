/*
 * Declares creation of integer and double two- and three-component vectors, each with a
 * parameterless and a component-taking overload, plus generic vectors by length or values and
 * matrices by size or from an array.
 */
using BelviLix.AutoDesign.Math.Interfaces.Models;

namespace BelviLix.AutoDesign.Math.Interfaces.Factories
{
    public interface IModelFactory
    {
        IInt2 GetInt2();
        IInt2 GetInt2(int x, int y);
        IInt3 GetInt3();
        IInt3 GetInt3(int x, int y, int z);
        IVector<T> GetVector<T>(int length);
        IVector<T> GetVector<T>(params T[] values);

        IDouble2 GetDouble2();
        IDouble2 GetDouble2(double x, double y);
        IDouble3 GetDouble3();
        IDouble3 GetDouble3(double x, double y, double z);

        IMatrix GetMatrix(int rows, int columns);
        IMatrix GetMatrix(double[,] values);
    }
}
