/*
 * Walks every element of a two-dimensional array, reporting its flat position and both indices,
 * and can overwrite the current element unless modifications are disabled. MoveNext must come
 * before Current; Reset rewinds, and Dispose drops the array so a later Reset throws.
 */
using BelviLix.AutoDesign.Math.Interfaces.Enumerator;
using System;

namespace BelviLix.AutoDesign.Math.Enumerator
{
    public class Array2Enumerator<T> : IArray2Enumerator<T>
    {
        #region Fields
        private T[,] array;
        private int length0;
        private int length1;

        private int index;
        private int index0;
        private int index1;

        bool hasCurrent;
        private bool allowModifications;
        #endregion

        #region Properties
        public int Index => index;

        public int Index0 => index0;

        public int Index1 => index1;

        object System.Collections.IEnumerator.Current => Current;

        public T Current
        {
            get
            {
                ThrowExceptionIfNoCurrentAvailable();
                return array[index0, index1];
            }

            set
            {
                ThrowExceptionIfNoCurrentAvailable();
                ThrowExceptionIfNoModificationsAllowed();
                array[index0, index1] = value;
            }
        }
        #endregion

        /// <summary>
        /// The lengths are cached once, and Reset places the enumerator before the first element.
        /// </summary>
        public Array2Enumerator(T[,] array, bool allowModifications = true)
        {
            if (array == null) throw new ArgumentNullException(nameof(array));
            this.array = array;
            length0 = this.array.GetLength(0);
            length1 = this.array.GetLength(1);

            this.allowModifications = allowModifications;

            Reset();
        }


        /// <summary>
        /// Index0 varies fastest: with lengths 2 and 3, indices 0 to 5 map to
        /// (0,0),(1,0),(0,1),(1,1),(0,2),(1,2), and index 6 gives index1 3, which ends the walk.
        /// </summary>
        public bool MoveNext()
        {
            index++;
            index1 = index / length0;
            index0 = index % length0;

            hasCurrent = index1 < length1;
            return hasCurrent;
        }

        public void Reset()
        {
            if (array == null) throw new System.InvalidOperationException("Cannot Reset after Dispose.");

            hasCurrent = false;
            index = -1;
            // A negative index0 lets the Current check tell "not started" apart from "past the
            // end".
            index0 = -1;
            index1 = 0;
        }

        public void Dispose()
        {
            array = null;
        }

        /// <summary>
        /// A negative index0 means MoveNext was never called, and index1 at or beyond length1 means
        /// the walk is finished.
        /// </summary>
        private void ThrowExceptionIfNoCurrentAvailable()
        {
            if (!hasCurrent)
            {
                if (index0 < 0) throw new InvalidOperationException("Call MoveNext() before requesting Current");
                if (index1 >= length1) throw new InvalidOperationException("No more moves left.");
                throw new InvalidOperationException("No current available!");
            }
        }

        private void ThrowExceptionIfNoModificationsAllowed()
        {
            if (!allowModifications) throw new InvalidOperationException("No modifications allowed!");
        }
    }
}
