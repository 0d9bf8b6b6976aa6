/*
 * Wraps a List of records as a generic list that also implements IListSource, so data-binding code
 * can take its rows from it. Every member forwards directly to the inner list, which other code in
 * the assembly can also reach through the internal rows field. The read-only flag given to the
 * constructor is only reported by IsReadOnly; no method here checks it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Rendatro.Streaming;

namespace Rendatro.Pue7
{
    /// <summary>
    /// TypedRow stanowi opakowanie na List<recordType>
    /// wrappers on List<recordType>
    /// </summary>
    public class TypedRows<recordType> : IList<recordType>, ICollection<recordType>, IEnumerable<recordType>, System.Collections.IEnumerable, IListSource where recordType : SequentialSerializer, new()
    {
        /// <summary>
        /// One shared store: changes made through this field, through the wrapper's members or
        /// through the list handed out by GetList all affect the same rows.
        /// </summary>
        internal List<recordType> rows;
        #region IList<recordType> Members

        public TypedRows(bool readOnly)
        {
            rows = new List<recordType>();

            _isReadOnly = readOnly;
        }

        public int IndexOf(recordType row)
        {
            return rows.IndexOf(row);
        }

        /// <summary>
        /// Insert and Add are explicit interface members, so they can be called only through an
        /// IList or ICollection reference, not on a TypedRows variable.
        /// </summary>
        void IList<recordType>.Insert(int index, recordType row)
        {
            rows.Insert(index, row);
        }
 
        public void RemoveAt(int index)
        {
            rows.RemoveAt(index);
        }
 
        public recordType this[int index]
        {
            get
            {
                return rows[index];
            }
            set
            {
                rows[index] = value;
            }
        }
        #endregion

        #region ICollection<recordType> Members

        void ICollection<recordType>.Add(recordType row)
        {
            rows.Add(row);
        }
 
        public void Clear()
        {
            rows.Clear();
        }
 
        public bool Contains(recordType row)
        {
            return rows.Contains(row);
        }
 
        public void CopyTo(recordType[] array, int arrayIndex)
        {
            rows.CopyTo(array, arrayIndex);
        }
 
        public int Count
        {
            get
            {
                return rows.Count;
            }
        }

        private bool _isReadOnly;
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
        }
 
        public bool Remove(recordType row)
        {
            return rows.Remove(row);
        }

        #endregion

        #region IEnumerable<recordType> Members

        /// <summary>
        /// The List enumerator throws InvalidOperationException if rows change while a foreach is
        /// running over them.
        /// </summary>
        public IEnumerator<recordType> GetEnumerator()
        {
            return rows.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return rows.GetEnumerator();
        }

        #endregion

        #region IListSource Members

        /// <summary>
        /// False tells binding code to treat the returned list itself as the data, not as a list of
        /// further lists.
        /// </summary>
        bool IListSource.ContainsListCollection
        {
            get { return false; }
        }

        System.Collections.IList IListSource.GetList()
        {
            // This is the live inner list, not a copy, so edits made by a bound control appear in
            // rows.
            return rows;
        }

        #endregion
    }
}
