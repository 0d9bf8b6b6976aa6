// Stand-in for a PUE 7 weighing terminal: the device is not here and is not rebuilt.
// It listens on 127.0.0.1, reads and writes frames with Rendatro's own RendatroFrame, answers only
// frames sent to its own address, and keeps its tables in memory as lists of Base64 records.
// Usage: mono Pue7Terminal.exe PORT [ADDRESS] [FOLDER holding <TableName>.csv files to load]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

using Rendatro.Devices.PUE7.Database;
using Rendatro.Devices.PUE7.Synchronizer;
using Rendatro.Pue7;
using Rendatro.Streaming;

namespace Rendatro.Stubs
{
    public class Pue7Terminal
    {
        private readonly Dictionary<byte, List<string>> tables = new Dictionary<byte, List<string>>();
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly object sync = new object();
        private TcpListener listener;

        private TimeSpan clockOffset;
        private uint goodsId, orderId;
        private double goodsMin, goodsMax;

        public readonly byte Address;

        public Pue7Terminal(byte address)
        {
            Address = address;
        }

        public static void Main(string[] args)
        {
            var terminal = new Pue7Terminal(args.Length > 1 ? byte.Parse(args[1]) : (byte)1);
            if (args.Length > 2)
                terminal.LoadFolder(args[2]);
            int port = terminal.Start(int.Parse(args[0]));
            Console.WriteLine("PUE 7 terminal stand-in on 127.0.0.1:{0}, address {1}", port, terminal.Address);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts listening; port 0 takes a free one. Returns the port.</summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>Stops listening and drops every connection.</summary>
        public void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients)
                    client.Close();
                clients.Clear();
            }
        }

        /// <summary>Loads the rows of every <c>TableName.csv</c> file (as Table.Update writes them) in the folder.</summary>
        public void LoadFolder(string folder)
        {
            foreach (TablesForRead table in Enum.GetValues(typeof(TablesForRead)))
            {
                string[] lines = CsvFile.ReadAllLines(Path.Combine(folder, TableCollection.GetName(table) + Table.TABLES_EXTENSION));
                for (int i = 1; i < lines.Length; i++)
                {
                    SequentialSerializer record = NewRecord((byte)table);
                    record.Serializer.SetValues(CsvFile.ToArray(lines[i]));
                    Rows((byte)table).Add(Utility.Base64Encode(record.Serializer.Serialize()));
                }
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients)
                        clients.Add(client);
                    new Thread(Serve) { IsBackground = true }.Start(client);
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(object state)
        {
            TcpClient client = (TcpClient)state;
            var buffer = new List<byte>();
            byte[] chunk = new byte[4096];
            try
            {
                NetworkStream stream = client.GetStream();
                int count;
                while ((count = stream.Read(chunk, 0, chunk.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                        buffer.Add(chunk[i]);

                    int end;
                    while ((end = IndexOfEndOfFrame(buffer)) >= 0)
                    {
                        byte[] frame = buffer.GetRange(0, end).ToArray();
                        buffer.RemoveRange(0, end);
                        RendatroFrame response = Answer(frame);
                        if (response == null)
                            continue;
                        byte[] output = response.Content.AsBinary;
                        stream.Write(output, 0, output.Length);
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                client.Close();
                lock (clients)
                    clients.Remove(client);
            }
        }

        private static int IndexOfEndOfFrame(List<byte> buffer)
        {
            for (int i = 1; i < buffer.Count; i++)
                if (buffer[i - 1] == '\r' && buffer[i] == '\n')
                    return i + 1;
            return -1;
        }

        private RendatroFrame Answer(byte[] content)
        {
            RendatroFrame request;
            try
            {
                request = RendatroFrame.Create(content);
            }
            catch (FrameException)
            {
                return null;
            }
            if (request.Direction != FrameDirection.Request || request.Address != Address)
                return null;

            string[] fields = request.Fields;
            List<string> answer;
            lock (sync)
            {
                switch (fields[0])
                {
                    case "2": answer = Database(fields); break;
                    case "3": answer = Synch(fields); break;
                    default: answer = Reply(fields, 1, null, (int)ResponseState.STD_UNKNOWN_COMMAND); break;
                }
            }
            return RendatroFrame.Create(FrameDirection.Response, Address, answer.ToArray());
        }

        private static List<string> Reply(string[] request, int length, string param, int state)
        {
            var answer = new List<string>();
            for (int i = 0; i < length && i < request.Length; i++)
                answer.Add(request[i]);
            if (param != null)
                answer.Add(param);
            answer.Add(state.ToString(CultureInfo.InvariantCulture));
            return answer;
        }

        private List<string> Database(string[] fields)
        {
            string param = null;
            DatabaseResponseState state = DatabaseResponseState.STD_STAT_OK;
            try
            {
                byte table = byte.Parse(fields[1]);
                List<string> rows = Rows(table);
                string value = fields.Length > 3 ? fields[3] : null;
                int index;
                OperationDB operation = (OperationDB)int.Parse(fields[2]);
                switch (operation)
                {
                    case OperationDB.cmdCount:
                        param = rows.Count.ToString(CultureInfo.InvariantCulture);
                        break;
                    case OperationDB.cmdReadByPosition:
                    case OperationDB.cmdReadByID:
                    case OperationDB.cmdDeleteByPosition:
                    case OperationDB.cmdDeleteByID:
                        long number = long.Parse(value, CultureInfo.InvariantCulture);
                        bool byID = operation == OperationDB.cmdReadByID || operation == OperationDB.cmdDeleteByID;
                        index = byID ? IndexOfID(table, rows, number) : (number >= 0 && number < rows.Count ? (int)number : -1);
                        if (index < 0)
                            state = DatabaseResponseState.RECORD_NOT_EXIST;
                        else if (operation == OperationDB.cmdReadByPosition || operation == OperationDB.cmdReadByID)
                            param = rows[index];
                        else
                            rows.RemoveAt(index);
                        break;
                    case OperationDB.cmdAdd:
                        RecordID(table, value);
                        rows.Add(value);
                        break;
                    case OperationDB.cmdReplace:
                        index = IndexOfID(table, rows, RecordID(table, value));
                        if (index < 0)
                            state = DatabaseResponseState.RECORD_NOT_EXIST;
                        else
                            rows[index] = value;
                        break;
                    case OperationDB.cmdErase:
                        rows.Clear();
                        break;
                    case OperationDB.cmdUpdate:
                        break;
                    default:
                        state = DatabaseResponseState.STD_UNKNOWN_COMMAND;
                        break;
                }
            }
            catch (IndexOutOfRangeException) { state = DatabaseResponseState.STD_TOO_FEW_PARAMETERS; }
            catch (ArgumentNullException) { state = DatabaseResponseState.STD_TOO_FEW_PARAMETERS; }
            catch (Exception) { state = DatabaseResponseState.STD_BAD_PARAMETER; }
            return Reply(fields, 3, param, (int)state);
        }

        private List<string> Synch(string[] fields)
        {
            string param = null;
            SynchResponseState state = SynchResponseState.STD_STAT_OK;
            try
            {
                switch ((SynchCommand)int.Parse(fields[1]))
                {
                    case SynchCommand.GetScaleInfo:
                        var info = new Pue7Info();
                        info.Identify = "PUE 7";
                        info.SoftwareVersion = typeof(Pue7Terminal).Assembly.GetName().Version.ToString();
                        info.FactoryNumber = Address;
                        info.CurrentTime = DateTime.Now + clockOffset;
                        info.CalibrationUnit = Unit.kg;
                        info.CalibrationUnit2 = Unit.kg;
                        param = Utility.Base64Encode(info.Serializer.Serialize());
                        break;
                    case SynchCommand.GetStatus:
                        var status = new Pue7Status();
                        status.unit = Unit.kg;
                        status.precision = 3;
                        // In this stub, status always reports 0.000 kg, at zero and stable,
                        // whatever is sent. A real weighing terminal reports the load actually on
                        // it.
                        status.masa = 0.0.ToString("F3", CultureInfo.InvariantCulture);
                        status.isZero = true;
                        status.isStable = true;
                        status.idTowar = goodsId;
                        status.min = goodsMin;
                        status.max = goodsMax;
                        status.idZlecenie = orderId;
                        param = Utility.Base64Encode(status.Serializer.Serialize());
                        break;
                    case SynchCommand.SetTime:
                        clockOffset = new DateTime(long.Parse(fields[2], CultureInfo.InvariantCulture)) - DateTime.Now;
                        break;
                    case SynchCommand.SetOrder:
                        orderId = uint.Parse(fields[2], CultureInfo.InvariantCulture);
                        break;
                    case SynchCommand.SendMessage:
                        Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss} message for {1} ms: {2}", DateTime.Now + clockOffset, fields[3], fields[2]);
                        break;
                    case SynchCommand.SetGoods:
                        uint id = uint.Parse(fields[2], CultureInfo.InvariantCulture);
                        double min = double.Parse(fields[3], CultureInfo.InvariantCulture);
                        goodsMax = double.Parse(fields[4], CultureInfo.InvariantCulture);
                        goodsId = id;
                        goodsMin = min;
                        break;
                    default:
                        state = SynchResponseState.STD_UNKNOWN_COMMAND;
                        break;
                }
            }
            catch (IndexOutOfRangeException) { state = SynchResponseState.STD_TOO_FEW_PARAMETERS; }
            catch (Exception) { state = SynchResponseState.STD_BAD_PARAMETER; }
            return Reply(fields, 2, param, (int)state);
        }

        private List<string> Rows(byte table)
        {
            List<string> rows;
            if (!tables.TryGetValue(table, out rows))
                tables[table] = rows = new List<string>();
            return rows;
        }

        private static int IndexOfID(byte table, List<string> rows, long id)
        {
            for (int i = 0; i < rows.Count; i++)
                if (RecordID(table, rows[i]) == id)
                    return i;
            return -1;
        }

        /// <summary>Reads the id (the Sequential(0) member) of a Base64 record with the project's record class.</summary>
        private static long RecordID(byte table, string base64)
        {
            SequentialSerializer record = NewRecord(table);
            if (!record.Serializer.Deserialize(Utility.Base64Decode(base64)))
                throw new FormatException("Invalid record");
            foreach (PropertyInfo property in record.GetType().GetProperties())
            {
                var sequential = (SequentialAttribute)Attribute.GetCustomAttribute(property, typeof(SequentialAttribute));
                if (sequential != null && sequential.Index == 0)
                    return Convert.ToInt64(property.GetValue(record, null));
            }
            throw new FormatException("Record has no id");
        }

        private static SequentialSerializer NewRecord(byte table)
        {
            switch ((TablesForRead)table)
            {
                case TablesForRead.Weights: return new WeightRecord();
                case TablesForRead.KTP_Controls: return new KTPControlRecord();
                case TablesForRead.KTP_Average_Tares: return new KTPAverageTaresRecord();
                case TablesForRead.RecipeReports: return new RecipeReportRecord();
                case TablesForRead.Goods: return new GoodsRecord();
                case TablesForRead.Operators: return new OperatorRecord();
                case TablesForRead.Labels: return new LabelRecord();
                case TablesForRead.Packages: return new PackageRecord();
                case TablesForRead.Contractors: return new ContractorRecord();
                case TablesForRead.StockRooms: return new StockroomRecord();
                case TablesForRead.UniversalVariables: return new UniversalVariableRecord();
                case TablesForRead.Recipes: return new RecipeRecord();
            }
            throw new ArgumentOutOfRangeException("table");
        }
    }
}
