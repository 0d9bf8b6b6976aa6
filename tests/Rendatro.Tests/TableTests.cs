/*
 * Tests the Goods table of a scale that the constructor creates and Dispose removes; xUnit makes a
 * new instance per test, so each test starts empty. New rows take the highest id plus one. Update
 * writes a CSV with a header that Fill reads back. A bad CSV line raises Manager.ImportError, is
 * logged and is left out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Rendatro.Devices.PUE7.Database;
using Rendatro.Pue7;
using Xunit;

namespace Rendatro.Tests
{
    public class TableTests : IDisposable
    {
        private const string NAME = "tables";
        private readonly Scale scale;
        private readonly TableGoods goods;

        public TableTests()
        {
            if (Manager.Scales.Contains(NAME))
                Manager.Scales.Remove(NAME);
            scale = Manager.Scales.Add(NAME, 1, "Ethernet;127.0.0.1;4001");
            goods = (TableGoods)scale.Tables[TablesForRead.Goods];
        }

        public void Dispose()
        {
            Manager.Scales.Remove(NAME);
        }

        [Fact]
        public void RowsAreNumberedFromMaxIdAndComeBackThroughCsv()
        {
            // With id 10 already present, AddNewRecord gives 11, and MaxID follows it.
            goods.AddRow(new GoodsRecord { id = 10, name = "ten" });
            GoodsRecord added = goods.AddNewRecord();
            // The name holds the separator and quotes, so the round trip checks that Update
            // escapes them and Fill reads them back whole.
            added.name = "a;b \"quoted\"";
            added.dateTime = new DateTime(2026, 12, 11, 8, 30, 0);
            Assert.Equal(11u, added.id);
            Assert.Equal(11u, goods.MaxID);

            Assert.True(goods.Update());
            Assert.StartsWith("id;name;code;", File.ReadAllLines(goods.CsvFileName)[0]);
            // ClearRows empties memory and sets MaxID to 0. Fill rebuilds MaxID from the file, so
            // the next new id is 12 again and not 1.
            goods.ClearRows();
            Assert.Equal(0u, goods.MaxID);

            Assert.Equal(2, goods.Fill());
            GoodsRecord[] rows = (GoodsRecord[])goods.RowsTyped();
            Assert.Equal(new[] { "ten", "a;b \"quoted\"" }, rows.Select(r => r.name).ToArray());
            Assert.Equal(added.Serializer.GetValues(), rows[1].Serializer.GetValues());
            Assert.Equal(12u, goods.AddNewRecord().id);

            Assert.Same(goods.RowsSource, ((IListSource)goods.Rows).GetList());
            Assert.True(goods.RemoveRow(rows[0]));
            goods.RemoveRowAt(0);
            Assert.Equal(1, goods.RowsCount());
            Assert.True(scale.Tables[TablesForRead.Weights].IsReadOnly);
        }

        [Fact]
        public void BadCsvRowIsLoggedReportedAndDropped()
        {
            goods.AddNewRecord().name = "good";
            goods.Update();
            File.AppendAllText(goods.CsvFileName, "1;broken\n");
            var errors = new List<ImportErrorEventArgs>();
            EventHandler<ImportErrorEventArgs> handler = (s, e) => errors.Add(e);
            Manager.ImportError += handler;
            try
            {
                // Only the good row is loaded; the broken line is reported through the event
                // instead of being thrown.
                Assert.Equal(1, goods.Fill());
            }
            finally
            {
                Manager.ImportError -= handler;
            }

            Assert.Single(errors);
            Assert.Equal(2, errors[0].LineNumber);
            Assert.Equal("1;broken", errors[0].Line);
            Assert.Same(goods, errors[0].Table);
            Assert.Contains("Invalid record: 1;broken", File.ReadAllText(goods.LogFileName));
            // Two lines remain, the header and the good row, so Fill rewrote the file without the
            // rejected line.
            Assert.Equal(2, File.ReadAllLines(goods.CsvFileName).Length);
            File.Delete(goods.CsvFileName);
            // A missing CSV file gives zero rows rather than an exception.
            Assert.Equal(0, goods.Fill());
        }
    }
}
