/*
 * Exposes a two-dimensional array through a get-only indexer, and Create rejects null. The array
 * is kept by reference, so writes through the caller's own array still show through, and indices
 * outside it throw IndexOutOfRangeException.
 */
using System;

namespace dalnetix.Core.Util
{
    public sealed class ReadOnlyTable<T>
    {
        private T[,] array;

        private ReadOnlyTable(T[,] array)
        {
            this.array = array;
        }

        public static ReadOnlyTable<T> Create(T[,] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            return new ReadOnlyTable<T>(array);
        }

        public T this[int row, int column]
        {
            get
            {
                return array[row, column];
            }
        }
    }
}
