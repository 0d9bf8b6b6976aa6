/*
 * Runs scales against a Pue7Terminal listening on a local TCP port. The tests cover downloads into
 * local tables and CSV files, uploads of CSV rows, erasing, raw database and synchronizer
 * requests, and connection string rules. They also cover the failures when the terminal is silent,
 * stops or refuses to store a table. The constructor starts a new terminal for each test, and
 * Dispose stops it and removes every scale that NewScale registered, so scales in the shared
 * Manager.Scales folder do not carry over between tests. Manager.Progress is a static event, so
 * each test unsubscribes its handler in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Rendatro.Communication;
using Rendatro.Devices.PUE7.Database;
using Rendatro.Devices.PUE7.Synchronizer;
using Rendatro.Pue7;
using Rendatro.Streaming;
using Rendatro.Stubs;
using Xunit;

namespace Rendatro.Tests
{
    public class TerminalTests : IDisposable
    {
        /// <summary>
        /// The terminal answers as address 1, which is why a scale set to address 2 gets no reply.
        /// </summary>
        private readonly Pue7Terminal terminal = new Pue7Terminal(1);
        private readonly int port;
        private readonly List<string> scaleNames = new List<string>();

        public TerminalTests()
        {
            // Port 0 lets the system choose a free port, and Start returns the one actually bound.
            port = terminal.Start(0);
        }

        public void Dispose()
        {
            terminal.Stop();
            foreach (string name in scaleNames)
                if (Manager.Scales.Contains(name))
                    Manager.Scales.Remove(name);
        }

        private Scale NewScale(string name, int scalePort)
        {
            if (Manager.Scales.Contains(name))
                Manager.Scales.Remove(name);
            // The name is recorded before Add, so Dispose removes the scale even if the test fails
            // later.
            scaleNames.Add(name);
            return Manager.Scales.Add(name, 1, "Ethernet;127.0.0.1;" + scalePort);
        }

        private static GoodsRecord AddGoods(Scale scale, string name)
        {
            GoodsRecord goods = ((TableGoods)scale.Tables[TablesForRead.Goods]).AddNewRecord();
            goods.name = name;
            goods.Progi_Min = 0.25;
            return goods;
        }

        // a terminal that holds what the CSV files of another scale hold; goods ids 1, 3, 5...
        private void FillTerminal(int goods, int weights)
        {
            // The source scale only writes CSV files. LoadFolder then fills the terminal from that
            // folder, so Update has to run first.
            Scale source = NewScale("terminal-source", port);
            for (int i = 0; i < goods; i++)
                AddGoods(source, "goods " + i).id = (uint)(2 * i + 1);
            for (int i = 0; i < weights; i++)
                ((TableWeights)source.Tables[TablesForRead.Weights]).AddNewRecord().NettoAct_Value = 1.5 + i;
            source.Tables[TablesForRead.Goods].Update();
            source.Tables[TablesForRead.Weights].Update();
            terminal.LoadFolder(source.Path);
        }

        private static int FreePort()
        {
            // Binding port 0 and stopping at once yields a port that nothing listens on, used to
            // make a connect fail.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        [Fact]
        public void DownloadFillsLocalTablesAndFilesWithProgress()
        {
            FillTerminal(2, 1);
            Scale scale = NewScale("download", port);
            var states = new List<string>();
            EventHandler<ProgressEventArgs> progress = (s, e) => states.Add(e.Table.Name + ":" + e.State + ":" + e.Value + "/" + e.MaxValue);
            Manager.Progress += progress;
            try
            {
                // Download(true) fetches every table. Weights comes before Goods, and each table
                // reports Begin at 0, one Work per row and Complete at its row count.
                Assert.True(scale.Download(true));
            }
            finally
            {
                Manager.Progress -= progress;
            }

            Assert.Equal(new[] { "Weights:Begin:0/1", "Weights:Work:1/1", "Weights:Complete:1/1",
                "Goods:Begin:0/2", "Goods:Work:1/2", "Goods:Work:2/2", "Goods:Complete:2/2" }, states);
            Table goods = scale.Tables["Goods"];
            // Index 1 is the second goods row, "goods 1", with id 3.
            Assert.Equal("goods 1", ((GoodsRecord[])goods.RowsTyped())[1].name);
            Assert.Equal(1.5, ((WeightRecord[])scale.Tables[TablesForRead.Weights].RowsTyped())[0].NettoAct_Value);
            // The downloaded ids are 1 and 3, so the next local id is 4.
            Assert.Equal(4u, ((TableGoods)goods).AddNewRecord().id);
            goods.ClearRows();
            // Fill reads back the CSV that Download wrote and gets the same two rows.
            Assert.Equal(2, goods.Fill());
            // Download leaves the connection closed when it finishes.
            Assert.False(scale.Connection.IsConnected);
        }

        [Fact]
        public void DownloadReportsTerminalThatStopsOrDoesNotAnswer()
        {
            FillTerminal(3, 0);
            Scale scale = NewScale("no-answer", port);
            var silent = new List<TablesForRead>();
            scale.WagaNieOdpowiada += (waga, table) => silent.Add(table);

            // With the address changed the terminal does not answer, so Download returns false and
            // WagaNieOdpowiada reports Goods once.
            scale.ScaleAddress = 2;
            Assert.False(scale.Download(true, "Goods"));
            scale.ScaleAddress = 1;

            // Stopping the terminal at the first Work step cuts the transfer mid-table. This gives
            // the second false and the second Goods entry.
            EventHandler<ProgressEventArgs> stop = (s, e) => { if (e.State == ProgressEventArgs.ProgressState.Work) terminal.Stop(); };
            Manager.Progress += stop;
            try
            {
                Assert.False(scale.Download(false, TablesForRead.Goods));
            }
            finally
            {
                Manager.Progress -= stop;
            }
            Assert.Equal(new[] { TablesForRead.Goods, TablesForRead.Goods }, silent.ToArray());

            // Nothing listens on this port, so both directions fail; the silent list is not
            // checked after this point.
            scale.ConnectionString = "Ethernet;127.0.0.1;" + FreePort();
            Assert.False(scale.Download(true));
            Assert.False(scale.Upload(false));
        }

        [Fact]
        public void UploadSendsCsvRowsAndEraseEmptiesTheTable()
        {
            Scale scale = NewScale("upload", port);
            AddGoods(scale, "flour");
            AddGoods(scale, "sugar; white \"fine\"");
            scale.Tables[TablesForRead.Goods].Update();
            // Clearing the in-memory rows after Update means Upload must take its rows from the
            // CSV file.
            scale.Tables[TablesForRead.Goods].ClearRows();
            var completed = new List<string>();
            EventHandler<ProgressEventArgs> progress = (s, e) => { if (e.State == ProgressEventArgs.ProgressState.Complete) completed.Add(e.ToString()); };
            Manager.Progress += progress;
            try
            {
                Assert.True(scale.Upload(true, TablesReadWrite.Goods));
            }
            finally
            {
                Manager.Progress -= progress;
            }
            // ProgressEventArgs.ToString gives the table name, direction, state, and rows done
            // over total.
            Assert.Equal(new[] { "Table: Goods.Upload.Complete rows: 2/2" }, completed);

            // ConnectAll opens every registered scale's connection, so the direct requests below
            // run on an open link.
            Manager.Scales.ConnectAll();
            try
            {
                // Position 1 is the second uploaded row, whose name with separator and quotes must
                // arrive whole. Param holds that record as Base64.
                DatabaseContext read = scale.Provider.RequestDB.ReadByPosition(TablesForRead.Goods, 1, 1000);
                Assert.Equal("sugar; white \"fine\"", GoodsRecord.Create(Utility.Base64Decode((string)read.Response.Param)).name);

                Assert.True(scale.EraseTable("Goods"));
                Assert.Equal(0L, scale.Provider.RequestDB.Count(TablesForRead.Goods, 1000).Response.Param);
                // Weights is read-only, so Upload refuses it with an ArgumentException.
                Assert.Throws<ArgumentException>(() => scale.Upload(false, scale.Tables[TablesForRead.Weights]));
            }
            finally
            {
                Manager.Scales.DisconnectAll();
            }
            Assert.False(scale.Connection.IsConnected);
        }

        // a terminal that takes every database request but refuses to store the table (Update)
        private static int TerminalRefusingUpdate()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The background thread serves one client and stops the listener once it has accepted.
            // It answers each request line by echoing the first three fields with state "0", or
            // "-1" for cmdUpdate.
            new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    listener.Stop();
                    var reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] fields = RendatroFrame.Create(line + "\r\n").Fields;
                        string state = fields[2] == ((int)OperationDB.cmdUpdate).ToString() ? "-1" : "0";
                        byte[] answer = RendatroFrame.Create(FrameDirection.Response, 1, fields[0], fields[1], fields[2], state).Content.AsBinary;
                        client.GetStream().Write(answer, 0, answer.Length);
                    }
                }
            }) { IsBackground = true }.Start();
            // The port is read right after Start, before the thread accepts, so the caller can
            // connect to it.
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        [Fact]
        public void UploadAndEraseFailWhenTheTerminalDoesNotStoreTheTable()
        {
            Scale scale = NewScale("refused", TerminalRefusingUpdate());
            var silent = new List<TablesForRead>();
            scale.WagaNieOdpowiada += (waga, table) => silent.Add(table);
            AddGoods(scale, "flour");
            // The connection is opened here and closed in finally, and Upload and EraseTable both
            // run on it.
            scale.Connection.Connect();
            try
            {
                // Every request except Update is answered as successful, so both calls fail only
                // because the terminal refuses to store the table.
                Assert.False(scale.Upload(false, TablesReadWrite.Goods));
                Assert.False(scale.EraseTable(TablesReadWrite.Goods));
            }
            finally
            {
                scale.Connection.Disconnect();
            }
            // Across both failures, WagaNieOdpowiada is raised only once, for Goods.
            Assert.Equal(new[] { TablesForRead.Goods }, silent.ToArray());
        }

        [Fact]
        public void DatabaseRequestsAnswerWithStateAndParam()
        {
            Scale scale = NewScale("requests", port);
            IDatabaseRequest db = scale.Provider.RequestDB;
            var responses = new List<OperationDB>();
            scale.Provider.ResponseDatabase += r => responses.Add(r.Operation);
            scale.Connection.Connect();
            try
            {
                var goods = new GoodsRecord { id = 5, name = "five" };
                // One Add passes the record and the other passes its Base64-encoded bytes, so both
                // forms must be accepted.
                Assert.Equal(DatabaseResponseState.STD_STAT_OK, db.Add(TablesReadWrite.Goods, goods, 1000).ResponseState);
                goods.id = 6;
                Assert.Equal(DatabaseResponseState.STD_STAT_OK, db.Add(TablesReadWrite.Goods, Utility.Base64Encode(goods.Serializer.Serialize()), 1000).ResponseState);
                Assert.Equal(2L, db.Count(TablesForRead.Goods, 1000).Response.Param);

                // Positions start at 0. Position 1 is the second record, id 6, and position 2 lies
                // past the end.
                Assert.Equal(6u, GoodsRecord.Create(Utility.Base64Decode((string)db.ReadByPosition(TablesForRead.Goods, 1, 1000).Response.Param)).id);
                Assert.Equal(DatabaseResponseState.RECORD_NOT_EXIST, db.ReadByPosition(TablesForRead.Goods, 2, 1000).ResponseState);
                Assert.Equal(DatabaseResponseState.RECORD_NOT_EXIST, db.ReadByID(TablesForRead.Goods, 99, 1000).ResponseState);

                goods.id = 5;
                goods.name = "five again";
                Assert.Equal(DatabaseResponseState.STD_STAT_OK, db.Replace(TablesReadWrite.Goods, goods, 1000).ResponseState);
                Assert.Equal("five again", GoodsRecord.Create(Utility.Base64Decode((string)db.ReadByID(TablesForRead.Goods, 5, 1000).Response.Param)).name);
                goods.id = 77;
                // Replace matches on id, so id 77, which was never added, is reported as
                // RECORD_NOT_EXIST.
                Assert.Equal(DatabaseResponseState.RECORD_NOT_EXIST, db.Replace(TablesReadWrite.Goods, goods, 1000).ResponseState);

                // Position 0 removes id 5. Deleting id 6 twice checks that the second call reports
                // the record as missing.
                Assert.Equal(DatabaseResponseState.STD_STAT_OK, db.DeleteByPosition(TablesReadWrite.Goods, 0, 1000).ResponseState);
                Assert.Equal(DatabaseResponseState.STD_STAT_OK, db.DeleteByID(TablesReadWrite.Goods, 6, 1000).ResponseState);
                Assert.Equal(DatabaseResponseState.RECORD_NOT_EXIST, db.DeleteByID(TablesReadWrite.Goods, 6, 1000).ResponseState);
                Assert.Equal(DatabaseResponseState.STD_STAT_OK, db.Erase(TablesReadWrite.Goods, 1000).ResponseState);
                Assert.Equal(DatabaseResponseState.STD_STAT_OK, db.Update(TablesReadWrite.Goods, 1000).ResponseState);
                Assert.Equal(0L, db.Count(TablesForRead.Goods, 1000).Response.Param);
                // Responses come through the ResponseDatabase event, so the test polls for up to a
                // second until all 15 requests above have answered, the last being Count.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => responses.Count == 15, 1000));
                Assert.Equal(OperationDB.cmdCount, responses[14]);
            }
            finally
            {
                scale.Connection.Disconnect();
            }
            // After Disconnect, a request reports CommDisconnected in ContextState instead of a
            // terminal answer.
            Assert.Equal(ContextState.CommDisconnected, db.Count(TablesForRead.Goods, 1000).ContextState);
        }

        [Fact]
        public void SynchronizerAnswersDecodeWithTheValuesSet()
        {
            Scale scale = NewScale("synch", port);
            ISynchRequest synch = scale.Provider.RequestSynch;
            var responses = new List<SynchCommand>();
            scale.Provider.ResponseSynch += r => responses.Add(r.Command);
            scale.Connection.Connect();
            try
            {
                Assert.Equal(SynchResponseState.STD_STAT_OK, synch.SetTime(new DateTime(2030, 1, 2, 3, 4, 5), 1000).ResponseState);
                Assert.Equal(SynchResponseState.STD_STAT_OK, synch.SetGoods(7, 0.5, 1.5, 1000).ResponseState);
                Assert.Equal(SynchResponseState.STD_STAT_OK, synch.SetOrder(42, 1000).ResponseState);
                Assert.Equal(SynchResponseState.STD_STAT_OK, synch.SendMessage("Hello", 2000, 1000).ResponseState);

                // GetScaleInfo and GetStatus put a Base64 record into Param, which decodes as
                // Pue7Info or Pue7Status.
                Pue7Info info = Pue7Info.Create(Utility.Base64Decode(synch.GetScaleInfo(1000).Response.Param));
                // The clock runs on from the time set, so a 30-second window allows for the time
                // between SetTime and this read.
                Assert.InRange(info.CurrentTime, new DateTime(2030, 1, 2, 3, 4, 5), new DateTime(2030, 1, 2, 3, 4, 35));
                Assert.Equal(Unit.kg, info.CalibrationUnit);

                SynchContext context = synch.GetStatus(1000);
                Assert.True(context.IsResponseOK());
                // The status echoes the goods id, min and max from SetGoods, and the order id from
                // SetOrder.
                Pue7Status status = Pue7Status.Create(Utility.Base64Decode(context.Response.Param));
                Assert.Equal(7u, status.idTowar);
                Assert.Equal(0.5, status.min);
                Assert.Equal(1.5, status.max);
                Assert.Equal(42u, status.idZlecenie);
                // One ResponseSynch event comes per command, in the order the commands were sent.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => responses.Count == 6, 1000));
                Assert.Equal(new[] { SynchCommand.SetTime, SynchCommand.SetGoods, SynchCommand.SetOrder,
                    SynchCommand.SendMessage, SynchCommand.GetScaleInfo, SynchCommand.GetStatus }, responses.ToArray());
            }
            finally
            {
                scale.Connection.Disconnect();
            }
        }

        [Theory]
        [InlineData("Ethernet;127.0.0.1;4001", true)]
        [InlineData(null, false)]
        [InlineData("", false)]
        [InlineData("Serial;127.0.0.1;4001", false)]
        [InlineData("Ethernet;127.0.0.1", false)]
        [InlineData("Ethernet;;4001", false)]
        [InlineData("Ethernet;127.0.0.1;0", false)]
        [InlineData("Ethernet;127.0.0.1;70000", false)]
        [InlineData("Ethernet;127.0.0.1;port", false)]
        public void ConnectionStringIsValidOnlyForEthernetHostPort(string connectionString, bool valid)
        {
            // Only the Ethernet;host;port form passes. A missing host or port, a port of 0 or
            // 70000, a non-numeric port, another prefix, null and empty are all rejected.
            Assert.Equal(valid, ConnectionStringBuilder.IsValid(connectionString));
        }
    }
}
