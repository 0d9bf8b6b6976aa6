using System;

using Rendatro.Communication;
using Rendatro.Devices.PUE7.Database;

namespace Rendatro.Pue7
{
    /// <summary>
    /// Manages progress events for selected table.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
	    Table m_table;
        ProgressState m_state;
        Int32 m_maxValue;
        Int32 m_newValue;
        ProgressDirection m_direction;

        /// <summary>
        /// Constructor of this event argument.
        /// </summary>
        /// <param name="table">Affected table.</param>
        /// <param name="direction">Direction of the data transfer.</param>
        /// <param name="maxValue">Maximal progress value.</param>
        public ProgressEventArgs(Table table, ProgressDirection direction, int maxValue)
        {
            this.Table = table;
            this.Direction = direction;
            this.MaxValue = maxValue;

            // A newly built argument always starts as Begin with Value 0, whatever the caller
            // passes.
            this.State = ProgressState.Begin;
            this.Value = 0;
        }

        /// <summary>
        /// Gets reference to the affected table.
        /// </summary>
        public Table Table
        {
            get { return m_table; }
            // Setters are internal, so handlers outside this assembly can read the progress but
            // not change it.
            internal set { m_table = value; }
        }

        /// <summary>
        /// Gets state of the progress. Begin, work ore complete.
        /// </summary>
        public ProgressState State
        {
            get { return m_state; }
            internal set { m_state = value; }
        }

        /// <summary>
        /// Gets affected table value of maximal progress (for example in case of 
        /// download Master table it returns the number of records stored into it).
        /// </summary>
        public Int32 MaxValue
        {
            // Set once by the constructor, and only internal code can change it afterwards.
            get { return m_maxValue; }
            internal set { m_maxValue = value; }
        }

        /// <summary>
        /// Gets <see cref="Table"/> value (for example the last uploaded/downloaded 
        /// record number).
        /// </summary>
        public Int32 Value
        {
            // Backed by m_newValue. Nothing here bounds it to the range from 0 to MaxValue.
            get { return m_newValue; }
            internal set { m_newValue = value; }
        }

        /// <summary>
        /// Direction of affected data (download data from PUE or upload to PUE).
        /// </summary>
        public ProgressDirection Direction
        {
            get { return m_direction; }
            internal set { m_direction = value; }
        }

        /// <summary>
        /// Translate to user friendly interpretation.
        /// </summary>
        public override string ToString()
        {
            // Table must be non-null here, since its Name is read. Example: a table named Master
            // in Download, at Work with 10 of 250, gives "Table: Master.Download.Work rows:
            // 10/250".
            return string.Format("Table: {0}.{1}.{2} rows: {3}/{4}",
                this.Table.Name, this.Direction, this.State, this.Value, this.MaxValue);
        }

        /// <summary>
        /// State of the affected table.
        /// </summary>
        public enum ProgressState
        {
            /// <summary>
            /// Progress state - beginning of the data operation.
            /// </summary>
            Begin,

            /// <summary>
            /// Progress state - in progress.
            /// </summary>
            Work,

            /// <summary>
            /// Progress state - completing the operation.
            /// </summary>
            Complete
        }

        /// <summary>
        /// Progress data transfer direction.
        /// </summary>
        public enum ProgressDirection
        {
            /// <summary>
            /// Download data from PUE.
            /// </summary>
            Download,

            /// <summary>
            /// Upload data to PUE.
            /// </summary>
            Upload
        }
    }
}
