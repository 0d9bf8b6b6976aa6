/*
 * Holds one Table per kind of record, all built over the scale's Path, and maps record classes to
 * their table ids. Lookup by id or by name is a linear Find over the list and gives null when
 * nothing matches. GetName turns a table id into its enum name, which LoadFolder uses with
 * Table.TABLES_EXTENSION to build the CSV file name.
 */
using System;
using System.Collections.Generic;

using Rendatro.Streaming;
using Rendatro.Devices.PUE7.Database;

namespace Rendatro.Pue7
{
    /// <summary>
    /// Lokalne tabele wagi, po jednej dla każdej tabeli <see cref="TablesForRead"/>.
    /// </summary>
    public class TableCollection : IEnumerable<Table>
    {
        /// <summary>
        /// Keys are record classes. GetTableID throws KeyNotFoundException for any
        /// SequentialSerializer type missing here, so a new record class must be added here too.
        /// </summary>
        private static readonly Dictionary<Type, TablesForRead> tableIDs = new Dictionary<Type, TablesForRead>
        {
            { typeof(WeightRecord), TablesForRead.Weights },
            { typeof(KTPControlRecord), TablesForRead.KTP_Controls },
            { typeof(KTPAverageTaresRecord), TablesForRead.KTP_Average_Tares },
            { typeof(RecipeReportRecord), TablesForRead.RecipeReports },
            { typeof(GoodsRecord), TablesForRead.Goods },
            { typeof(OperatorRecord), TablesForRead.Operators },
            { typeof(LabelRecord), TablesForRead.Labels },
            { typeof(PackageRecord), TablesForRead.Packages },
            { typeof(ContractorRecord), TablesForRead.Contractors },
            { typeof(StockroomRecord), TablesForRead.StockRooms },
            { typeof(UniversalVariableRecord), TablesForRead.UniversalVariables },
            { typeof(RecipeRecord), TablesForRead.Recipes }
        };

        private readonly List<Table> tables;

        internal TableCollection(Scale scale)
        {
            string path = scale.Path;
            // The list order is only the enumeration order. Ids come from each Table's TableID,
            // not from its position here.
            tables = new List<Table>
            {
                new TableWeights(path),
                new TableKTPControls(path),
                new TableKTPAverageTares(path),
                new TableRecipeReports(path),
                new TableGoods(path),
                new TableOperators(path),
                new TableLabels(path),
                new TablePackages(path),
                new TableContractors(path),
                new TableStockrooms(path),
                new TableUniversalVariables(path),
                new TableRecipes(path)
            };
        }

        /// <summary>
        /// This is fixed at twelve, since the list is filled once in the constructor and never
        /// changed.
        /// </summary>
        public int Count
        {
            get { return tables.Count; }
        }

        public Table this[TablesForRead tableID]
        {
            // Find returns the first match, or null when no Table has that TableID.
            get { return tables.Find(t => t.TableID == tableID); }
        }

        public Table this[string name]
        {
            // The == comparison is ordinal and case-sensitive, so "goods" does not find "Goods".
            get { return tables.Find(t => t.Name == name); }
        }

        /// <summary>
        /// Zwraca identyfikator tabeli przechowującej rekordy danego typu.
        /// </summary>
        public static TablesForRead GetTableID<recordType>() where recordType : SequentialSerializer
        {
            // For example, GetTableID<GoodsRecord>() gives TablesForRead.Goods.
            return tableIDs[typeof(recordType)];
        }

        /// <summary>
        /// Zwraca nazwę tabeli (nazwa pliku CSV).
        /// </summary>
        public static string GetName(TablesForRead tableID)
        {
            // For example, TablesForRead.Goods gives "Goods". Renaming an enum member therefore
            // changes the file name the data is looked up under.
            return tableID.ToString();
        }

        public IEnumerator<Table> GetEnumerator()
        {
            return tables.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return tables.GetEnumerator();
        }
    }
}
