// Stand-in for the Input System's ReadOnlyArray (see README): a read-only view of an array.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] m_Array;

        /// <summary>
        /// Wraps the whole array; Unity's ReadOnlyArray also takes an index and a length.
        /// </summary>
        public ReadOnlyArray(TValue[] array)
        {
            m_Array = array;
        }

        public int Count => m_Array == null ? 0 : m_Array.Length;

        public TValue this[int index] => m_Array[index];

        public IEnumerator<TValue> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return m_Array[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
