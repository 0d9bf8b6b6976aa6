/*
 * Runs one pass against a weighing terminal on the local machine, then against the sample
 * database. It reuses the scale named Example or registers it, and seeds two goods rows when the
 * goods table fills empty. It calls Upload for goods and Download for all tables, printing each
 * result, then lists every table's row count. It opens the connection only around the two
 * synchronizer requests, then builds the sample database and prints article 1.
 */
using System;
using System.Configuration;

using BelreRo;
using BelreRo.Articles;
using Rendatro.Devices.PUE7.Database;
using Rendatro.Devices.PUE7.Synchronizer;
using Rendatro.Pue7;
using Rendatro.Streaming;

namespace Example
{
    /// <summary>
    /// The main flow of both libraries: a scale and its tables against a PUE 7 terminal, then the sample database.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            string terminal = "Ethernet;127.0.0.1;" + ConfigurationManager.AppSettings["TerminalPort"];
            Scale scale = Manager.Scales.Contains("Example") ? Manager.Scales["Example"] : Manager.Scales.Add("Example", 1, terminal);
            // Set on both branches, so a scale that is found by name is also pointed at the port
            // from the TerminalPort setting.
            scale.ConnectionString = terminal;
            Manager.Progress += (sender, e) => Console.WriteLine(e);

            Table goods = scale.Tables[TablesForRead.Goods];
            // Seeds only when Fill returns 0, so a run that gets rows back leaves the table as it
            // is.
            if (goods.Fill() == 0)
            {
                var flour = (GoodsRecord)goods.AddNewRow();
                flour.name = "Maka pszenna";
                flour.code = "MK001";
                flour.masa = 1;
                var sugar = (GoodsRecord)goods.AddNewRow();
                sugar.name = "Cukier";
                sugar.code = "CU002";
                sugar.masa = 0.5;
                goods.Update();
            }
            Console.WriteLine("Upload of Goods from {0}: {1}", goods.CsvFileName, scale.Upload(true, TablesReadWrite.Goods));
            Console.WriteLine("Download of all tables: {0}", scale.Download(true));
            foreach (Table table in scale.Tables)
                Console.WriteLine("{0}: {1} rows", table.Name, table.RowsCount());

            scale.Connection.Connect();
            scale.Provider.RequestSynch.SetGoods(1, 0.98, 1.02, 1000);
            SynchContext status = scale.Provider.RequestSynch.GetStatus(1000);
            // Only an OK response has its Base64 Param decoded into a status; otherwise the
            // context state is printed in its place.
            Console.WriteLine("Status: {0}", status.IsResponseOK()
                ? Pue7Status.Create(Utility.Base64Decode(status.Response.Param)).ToString() : status.ContextState.ToString());
            scale.Connection.Disconnect();

            var fix = new DatabaseFix();
            fix.CreateSample();
            Console.WriteLine("Sample database: {0}", fix.HasErrors ? fix.ErrorList : "created");
            Console.WriteLine("Article 1: {0} ({1})", Article.GetName(1), Article.GetCode(1));
        }
    }
}
