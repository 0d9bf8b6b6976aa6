using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.IO;

using Rendatro.Streaming;
using Rendatro.IO;
using Rendatro.Devices.PUE7.Database;

namespace Rendatro.Pue7
{
    /// <summary>
    /// Class represents a table of data. One row represnets one record.
    /// Allowed structure of row is given in <typeparamref name="recordType"/>.
    /// 
    /// One row in <see cref="Table{recordType}"/>  
    /// represents one instance of <see cref="Send"/> or <see cref="Balance"/> classes.
    /// <para>
    /// Many methods in this class for adding or removing data to DataBase are thread safe.
    /// For reading And writing data into podject is recomended to use a <see cref="SyncRoot"/>
    /// </para>        
    /// <seealso cref="Send"/>
    /// <seealso cref="Balance"/>
    /// <seealso cref="Table"/>
    /// </summary> 
    [System.Diagnostics.DebuggerDisplay("{Name} Rows = {Rows.Count}")]
    public abstract class Table
    {

        public const string TABLES_EXTENSION = ".csv";

        public string Name { get; protected set; }
        public TablesForRead TableID { get; protected set; }
        public string CsvFileName { get; protected set; }
        public string LogFileName { get; protected set; }

        /// <summary>
        /// Determine if table is read only or not. This means, that table is injecting into data bases and it is
        /// completely controled by terminal (or by user on terminal).
        /// Includes:
        /// - Weights
        /// - KTP_Controls
        /// - KTP_Average_Tares
        /// - RecipeReports
        /// </summary>
        public bool IsReadOnly 
        { 
            // Every TablesForRead value needs a case here, or the getter throws. The
            // Table{recordType} constructor reads this property, so an unlisted table cannot even
            // be created.
            get 
            {
                switch (TableID)
                {
                    case TablesForRead.Goods:
                    case TablesForRead.Labels:
                    case TablesForRead.Packages:
                    case TablesForRead.Contractors:
                    case TablesForRead.StockRooms:
                    case TablesForRead.UniversalVariables:
                    case TablesForRead.Recipes:
                    case TablesForRead.Operators:
                        return false;
                    
                    case TablesForRead.Weights:
                    case TablesForRead.KTP_Controls:
                    case TablesForRead.KTP_Average_Tares:
                    case TablesForRead.RecipeReports:
                        return true;

                    default:
                        throw new ArgumentOutOfRangeException("TableID");
                }
            }
        }

        /// <summary>
        /// Maximal id number inside of tabl including rows, that are on device rendatro with id
        /// greather than <see cref="Table{recordType}.MaxID"/>.
        /// </summary>
        public uint MaxID
        {
            get { return maxID; }
            internal set { maxID = value; }
        }

        /// <summary>
        /// Both this field and the MaxID setter are internal, so only this assembly can move the id
        /// counter.
        /// </summary>
        internal uint maxID = 0;

        /// <summary>
        /// Write log lines to log file.
        /// </summary>
        /// <param name="lines">array of lines which will be written into log file.
        /// In case of empty line recomended is to pass the String.Empy into the <paramref name="lines"/> parameter.
        /// </param>
        public void WriteLog(params string[] lines)
        {
            // A null or empty array writes nothing and does not create the log file.
            if (lines == null || lines.Length < 1) return;

            // AppendText creates the log file if it does not exist yet.
            var log = System.IO.File.AppendText(LogFileName);
            foreach (var line in lines)
                log.WriteLine(line);
            log.Flush();
            log.Close();
        }

        protected Table() { }

        /// <summary>
        /// 2^30 = 1073741824, which is exact after the cast from double. Most AddRow overrides
        /// below let no id at or above this raise MaxID.
        /// </summary>
        public static readonly uint MAX_RECORD_ID = (uint)Math.Pow(2, 30); // because of SQL compatibility

        #region IRows: Sequential methods

        public abstract SequentialItem[] GetColumnInfo();

        public abstract Array RowsTyped();

        public abstract Type RowType { get; }

        #endregion

        #region CSV: ILoader methods

        /// <summary>
        /// Fill the data base table with rows and ensure that every row is correct
        /// </summary>
        /// <returns>The number of rows in table, after procedure</returns>
        public abstract int Fill();

        /// <summary>
        /// Write all paranet rows and theirs derrived rows into CVS File.
        /// </summary>
        public abstract bool Update();

        #endregion

        #region Rows Methods: Data Source methods        

        /// <summary>
        /// Gets <see cref="System.Collections.IList"/> same as data source. 
        /// Always return the same reference.
        /// </summary>
        /// <returns></returns>
        public abstract IList RowsSource { get; }

        /// <summary>
        /// Add a new row into list of given table.
        /// The derrived instance is prepared for filling by user.
        /// </summary>
        public abstract SequentialSerializer AddNewRow();

        internal abstract SequentialSerializer InternalNewRow();

        internal abstract void InternalAddRow<T>(T row) where T : SequentialSerializer;

        /// <summary>
        /// Remove all rows from table.
        /// </summary>
        public abstract void ClearRows();

        /// <summary>
        /// Returns the count of rows in given table.
        /// </summary>
        /// <returns>number of rows</returns>
        public abstract int RowsCount();

        /// <summary>
        /// Remove row  in <see cref="Table{recordType}"/> by given id. This method is not recomended to use in multythread programing.
        /// </summary>
        /// <param name="id">oridial number of row object</param>
        public abstract void RemoveRowAt(int id);

        /// <summary>
        /// Remove row from <see cref="Table{recordType}"/>, if exist.
        /// </summary>
        /// <param name="row"></param>
        public abstract bool RemoveRow(SequentialSerializer row);

        internal abstract SequentialSerializer[] InternalRows { get; }

        public abstract object SyncRoot { get; }

        #endregion
    }

    public class Table<recordType> : Table
        where recordType : SequentialSerializer, new()
    {
        public TypedRows<recordType> Rows { get; protected set; }

        protected internal Table(string path)
        {
            // TableID has to be set first, because Name and IsReadOnly both depend on it.
            // GetTableID throws KeyNotFoundException for a record type missing from the
            // TableCollection map.
            TableID = TableCollection.GetTableID<recordType>();
            this.Name = TableCollection.GetName(TableID);
            // For path "C:\data" and table Goods this gives "C:\data\Goods.csv", and the log
            // becomes "C:\data\Goods.csv.Log".
            this.CsvFileName = Path.Combine(path, this.Name + TABLES_EXTENSION);
            this.LogFileName = this.CsvFileName + ".Log";
            Rows = new TypedRows<recordType>(IsReadOnly);
        }

        #region Rows Methods 

        /// <summary>
        /// Add row object into row collection.
        /// </summary>
        /// <param name="row">object to be added</param>
        public virtual void AddRow(recordType row)
        {
            // This takes no lock. Fill and InternalAddRow call it while already holding the lock
            // on Rows, and other callers are expected to lock SyncRoot.
            Rows.rows.Add(row);
        }

        /// <summary>
        /// Create a new instance of row object, then add to collection of rows in <see cref="Table{recordType}"/>.  
        /// </summary>
        /// <returns>New instance of row which is already added into collection of rows</returns>
        public recordType AddNewRecord()
        {
            // The derived tables assign the next id inside NewRow. When AddRow then sees that id,
            // MaxID is not raised again.
            recordType newOne = NewRow();
            this.AddRow(newOne);
            return newOne;
        }

        public override SequentialSerializer AddNewRow()
        {
            return AddNewRecord();
        }

        /// <summary>
        /// Create a new instance of row object. The object have to be filled before use.
        /// </summary>
        /// <returns>New instance of row which has to be filled</returns>
        public virtual recordType NewRow()
        {
            return new recordType();
        }

        public override Type RowType
        {
            get { return typeof(recordType); }
        }

        public override SequentialItem[] GetColumnInfo()
        {
            return Utils.GetSequentialInfo<recordType>();
        }

        public override Array RowsTyped ()
        {
	        // This locks the same object that SyncRoot returns, so an outside lock on SyncRoot
	        // keeps this method out.
	        lock (Rows)
            {
                var array = new recordType[Rows.Count];
                if (Rows.Count>0) Rows.CopyTo(array, 0);
                // The result is a copy, so later changes to the table do not affect it. With no
                // rows it is an empty array.
                return array;
            } 
        }

        #endregion


        #region CSV: ILoader methods

        public override int Fill()
        {            
            lock (Rows)
            {
                string[] values;
                bool updateNeeded = false;

                // Existing rows are dropped before the file is read. If reading throws, the table
                // stays empty.
                Rows.Clear();

                var lines = CsvFile.ReadAllLines(CsvFileName);

                if (lines.Length < 2) return 0;

                int last = lines.Length - 1;

                for (int i = 1; i <= last; i++)
                {
                    values = CsvFile.ToArray(lines[i]);
                    try
                    {
                        // A plain new is used instead of NewRow, so the id read from the file is
                        // kept. AddRow then raises MaxID to the largest loaded id.
                        var newObject = new recordType();
                        newObject.Serializer.SetValues(values);
                        AddRow(newObject);                        
                    }
                    catch (Exception e)
                    {
                        // A bad line is logged and reported with its index (the header is 0), and
                        // it is not added to the table.
                        this.WriteLog(DateTime.Now.ToString(), "Invalid record: " + lines[i]);
                        this.WriteLog(e.ToString());
                        
                        var args = new ImportErrorEventArgs(e, this, i, lines[i]);
                        Manager.OnImportError(this, args);

                        updateNeeded = true;
                    }
                }
                // Rewriting the file leaves the rejected lines out, so the next Fill does not
                // report them again. Locks are re-entrant, so calling Update while holding the
                // lock on Rows does not deadlock.
                if (updateNeeded) this.Update(); 
                return Rows.Count;
            }
        }
      
        public override bool Update()
        {
	        lock (Rows)
            {
                // The old file is removed before the new content is built and written.
                File.Delete(CsvFileName);
                
                var csvLines = new List<string>();
                SequentialItem[] infoArray = GetColumnInfo();
                var items = new List<string>();
                                
                foreach (var item in infoArray)
                    items.Add(item.DisplayName);

                // The first line holds the column display names, which Fill skips as the header.
                csvLines.Add(CsvFile.ToLine(items.ToArray()));

                int rowsCount = this.Rows.Count;

                for (int i = 0; i < rowsCount; i++)
                    csvLines.Add(CsvFile.ToLine(this.Rows[i].Serializer.GetValues()));                
                
                CsvFile.WriteAllLines(CsvFileName, csvLines.ToArray());

                return true;
            }
        }
        
        #endregion

        #region Rows Methods: Data Source methods

        internal override SequentialSerializer InternalNewRow()
        {
            return new recordType();
        }

        internal override void InternalAddRow<T>(T row)
        {
	        lock (Rows)
            {
                this.AddRow(row as recordType);
            }
        }

        public override void ClearRows()
        {
	        lock (Rows)
            {
                Rows.Clear();
                // The counter is reset so that ids from NewRow start at 1 again.
                MaxID = 0;
            }
        }

        public override int RowsCount()
        {
	        lock (Rows)
            {
                return Rows.Count;
            }
        }

        public override object SyncRoot
        {
            // All locking members of this class lock this object, so callers can lock it to make
            // several calls atomic.
            get { return Rows; }
        }

        internal override SequentialSerializer[] InternalRows
        {
            get 
	        {
                lock (Rows)
	            {
                    // RowsTyped returns a recordType[], and array covariance lets the as cast
                    // succeed. The result is a snapshot copy.
                    return this.RowsTyped() as SequentialSerializer[];
                } 
            }
        }

        public override void RemoveRowAt(int id)
        {
	        lock (Rows)
            {
                this.Rows.RemoveAt(id);
            }
        }

        public override bool RemoveRow(SequentialSerializer row)
        {
	        lock (Rows)
            {
                // A row of another record type becomes null here and is not found.
                return this.Rows.Remove(row as recordType);
            }
        }

        public override IList RowsSource
        {
            get 
	        {
                lock (Rows)
	            {
                    // This returns the live list, not a copy. The lock covers only fetching the
                    // reference, so callers must lock SyncRoot while they use the list.
                    return this.Rows.rows;
                } 
            }
        }

        #endregion

    }

    #region
    public class TableOperators : Table<OperatorRecord>
    {
        internal TableOperators(string path) : base(path) { }

        /// <summary>
        /// Routing through NewRow means rows created through the base Table type also get the next
        /// id. The base version returns an unnumbered row.
        /// </summary>
        internal override SequentialSerializer InternalNewRow()
        {
            return NewRow();
        }

        public override OperatorRecord NewRow()
        {
            var o = base.NewRow();
            // This gives the new row an id and advances the counter in one step. For example,
            // MaxID 7 gives the row id 8 and leaves MaxID at 8.
            o.id = MaxID = MaxID + 1;
            return o;
        }

        public override void AddRow(OperatorRecord row)
        {
            // An id at or above MAX_RECORD_ID counts as 0, so it never raises MaxID. For example,
            // id 1073741824 leaves MaxID at 12.
            MaxID = Math.Max(MaxID, (row.id >= Table.MAX_RECORD_ID) ? 0 : row.id);
            base.AddRow(row);
        }
    }

    public class TableWeights : Table<WeightRecord>
    {
        internal TableWeights(string path) : base(path) { }

        internal override SequentialSerializer InternalNewRow()
        {
            return NewRow();
        }

        public override WeightRecord NewRow()
        {
            var o = base.NewRow();
            o.ID = MaxID = MaxID + 1;
            return o;
        }

        public override void AddRow(WeightRecord row)
        {
            // Unlike most tables here, any id raises MaxID, even one at or above MAX_RECORD_ID.
            MaxID = Math.Max(MaxID, row.ID);
            base.AddRow(row);
        }
    }

    public class TableKTPControls : Table<KTPControlRecord>
    {
        internal TableKTPControls(string path) : base(path) { }

        internal override SequentialSerializer InternalNewRow()
        {
            return NewRow();
        }

        public override KTPControlRecord NewRow()
        {
            var o = base.NewRow();
            o.id = MaxID = MaxID + 1;
            return o;
        }

        public override void AddRow(KTPControlRecord row)
        {
            // Any id raises MaxID here, with no MAX_RECORD_ID filter.
            MaxID = Math.Max(MaxID, row.id);
            base.AddRow(row);
        }
    }

    public class TableKTPAverageTares : Table<KTPAverageTaresRecord>
    {
        internal TableKTPAverageTares(string path) : base(path) { }

        internal override SequentialSerializer InternalNewRow()
        {
            return NewRow();
        }

        public override KTPAverageTaresRecord NewRow()
        {
            var o = base.NewRow();
            o.id = MaxID = MaxID + 1;
            return o;
        }

        public override void AddRow(KTPAverageTaresRecord row)
        {
            // Any id raises MaxID here, with no MAX_RECORD_ID filter.
            MaxID = Math.Max(MaxID, row.id);
            base.AddRow(row);
        }
    }

    public class TableGoods : Table<GoodsRecord>
    {
        internal TableGoods(string path) : base(path) { }

        internal override SequentialSerializer InternalNewRow()
        {
            return NewRow();
        }

        public override GoodsRecord NewRow()
        {
            var o = base.NewRow();
            o.id = MaxID = MaxID + 1;
            return o;
        }

        public override void AddRow(GoodsRecord row)
        {
            MaxID = Math.Max(MaxID, (row.id >= Table.MAX_RECORD_ID) ? 0 : row.id);
            base.AddRow(row);
        }
    }

    public class TableLabels : Table<LabelRecord>
    {
        internal TableLabels(string path) : base(path) { }

        internal override SequentialSerializer InternalNewRow()
        {
            return NewRow();
        }

        public override LabelRecord NewRow()
        {
            var o = base.NewRow();
            o.id = MaxID = MaxID + 1;
            return o;
        }

        public override void AddRow(LabelRecord row)
        {
            MaxID = Math.Max(MaxID, (row.id >= Table.MAX_RECORD_ID) ? 0 : row.id);
            base.AddRow(row);
        }
    }

    public class TablePackages : Table<PackageRecord>
    {
        internal TablePackages(string path) : base(path) { }

        internal override SequentialSerializer InternalNewRow()
        {
            return NewRow();
        }

        public override PackageRecord NewRow()
        {
            var o = base.NewRow();
            o.id = MaxID = MaxID + 1;
            return o;
        }

        public override void AddRow(PackageRecord row)
        {
            MaxID = Math.Max(MaxID, (row.id >= Table.MAX_RECORD_ID) ? 0 : row.id);
            base.AddRow(row);
        }
    }

    public class TableContractors : Table<ContractorRecord>
    {
        internal TableContractors(string path) : base(path) { }

        internal override SequentialSerializer InternalNewRow()
        {
            return NewRow();
        }

        public override ContractorRecord NewRow()
        {
            var o = base.NewRow();
            o.id = MaxID = MaxID + 1;
            return o;
        }

        public override void AddRow(ContractorRecord row)
        {
            MaxID = Math.Max(MaxID, (row.id >= Table.MAX_RECORD_ID) ? 0 : row.id);
            base.AddRow(row);
        }
    }

    public class TableStockrooms : Table<StockroomRecord>
    {
        internal TableStockrooms(string path) : base(path) { }

        internal override SequentialSerializer InternalNewRow()
        {
            return NewRow();
        }

        public override StockroomRecord NewRow()
        {
            var o = base.NewRow();
            o.id = MaxID = MaxID + 1;
            return o;
        }

        public override void AddRow(StockroomRecord row)
        {
            MaxID = Math.Max(MaxID, (row.id >= Table.MAX_RECORD_ID) ? 0 : row.id);
            base.AddRow(row);
        }
    }

    public class TableUniversalVariables : Table<UniversalVariableRecord>
    {
        internal TableUniversalVariables(string path) : base(path) { }

        internal override SequentialSerializer InternalNewRow()
        {
            return NewRow();
        }

        public override UniversalVariableRecord NewRow()
        {
            var o = base.NewRow();
            o.id = MaxID = MaxID + 1;
            return o;
        }

        public override void AddRow(UniversalVariableRecord row)
        {
            MaxID = Math.Max(MaxID, (row.id >= Table.MAX_RECORD_ID) ? 0 : row.id);
            base.AddRow(row);
        }
    }

    public class TableRecipeReports : Table<RecipeReportRecord>
    {
        internal TableRecipeReports(string path) : base(path) { }

        internal override SequentialSerializer InternalNewRow()
        {
            return NewRow();
        }

        public override RecipeReportRecord NewRow()
        {
            var o = base.NewRow();
            o.ID = MaxID = MaxID + 1;
            return o;
        }

        public override void AddRow(RecipeReportRecord row)
        {
            MaxID = Math.Max(MaxID, (row.ID >= Table.MAX_RECORD_ID) ? 0 : row.ID);
            base.AddRow(row);
        }
    }

    public class TableRecipes : Table<RecipeRecord>
    {
        internal TableRecipes(string path) : base(path) { }

        internal override SequentialSerializer InternalNewRow()
        {
            return NewRow();
        }

        public override RecipeRecord NewRow()
        {
            var o = base.NewRow();
            o.ID = MaxID = MaxID + 1;
            return o;
        }

        public override void AddRow(RecipeRecord row)
        {
            MaxID = Math.Max(MaxID, (row.ID >= Table.MAX_RECORD_ID) ? 0 : row.ID);
            base.AddRow(row);
        }
    }
    #endregion
}
