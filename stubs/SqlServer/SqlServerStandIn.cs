// Stand-in for Microsoft SQL Server, which does not run here and is not rebuilt. It listens on
// 127.0.0.1, speaks as much TDS 7.4 as Mono's System.Data.SqlClient needs to log in and run plain
// SQL text (no TLS), and hands every batch on to SQLite through Mono.Data.Sqlite: one in-memory
// database per Initial Catalog, the "dbo." prefix dropped. Results, row counts and errors all come
// from SQLite; its errors go back as SQL errors (2714 already exists, 2627 unique key, else 50000).
// Usage: mono SqlServerStandIn.exe PORT
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using Mono.Data.Sqlite;

namespace BelreRo.Stubs
{
    public class SqlServerStandIn
    {
        private const byte PRELOGIN = 0x12, LOGIN7 = 0x10, SQLBATCH = 0x01, ATTENTION = 0x06, REPLY = 0x04;
        private const int PACKET_SIZE = 4096;

        private readonly Dictionary<string, SqliteConnection> databases = new Dictionary<string, SqliteConnection>(StringComparer.OrdinalIgnoreCase);
        private TcpListener listener;

        public static void Main(string[] args)
        {
            int port = new SqlServerStandIn().Start(int.Parse(args[0]));
            Console.WriteLine("SQL Server stand-in on 127.0.0.1,{0}", port);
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

        public void Stop()
        {
            listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                    new Thread(Serve) { IsBackground = true }.Start(listener.AcceptTcpClient());
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(object state)
        {
            string catalog = "master";
            using (TcpClient client = (TcpClient)state)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte type;
                    byte[] message;
                    while (ReadMessage(stream, out type, out message))
                    {
                        var reply = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                        switch (type)
                        {
                            case PRELOGIN:
                                // VERSION (6 bytes at 11) and ENCRYPTION (1 byte at 17) = not supported
                                reply.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 0x02 });
                                break;
                            case LOGIN7:
                                // Only the database name is read from the login. User name and
                                // password go unchecked, where SQL Server rejects bad credentials.
                                // The reply also carries no ENVCHANGE tokens, which SQL Server
                                // sends after a login.
                                catalog = LoginDatabase(message) ?? catalog;
                                const string program = "SQLite stand-in";
                                reply.Write((byte)0xAD);
                                reply.Write((ushort)(1 + 4 + 1 + 2 * program.Length + 4));
                                reply.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04, (byte)program.Length });
                                reply.Write(program.ToCharArray());
                                reply.Write(new byte[] { 15, 0, 0, 0 });
                                WriteDone(reply, 0, 0, 0);
                                break;
                            case SQLBATCH:
                                int headers = BitConverter.ToInt32(message, 0);
                                RunBatch(reply, catalog, Encoding.Unicode.GetString(message, headers, message.Length - headers));
                                break;
                            case ATTENTION:
                                WriteDone(reply, 0x0020, 0, 0);
                                break;
                            // RPC requests, which SqlClient sends for parameterized commands, end
                            // up here with error 50000, whereas SQL Server runs them.
                            default:
                                WriteError(reply, 50000, "Unsupported request type " + type);
                                break;
                        }
                        Send(stream, ((MemoryStream)reply.BaseStream).ToArray());
                    }
                }
                catch (IOException) { }
            }
        }

        private static bool ReadMessage(Stream stream, out byte type, out byte[] message)
        {
            var data = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadExactly(stream, header, 8))
                {
                    message = null;
                    return false;
                }
                type = header[0];
                byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(stream, payload, payload.Length))
                {
                    message = null;
                    return false;
                }
                data.Write(payload, 0, payload.Length);
            }
            while ((header[1] & 0x01) == 0);
            message = data.ToArray();
            return true;
        }

        private static bool ReadExactly(Stream stream, byte[] buffer, int count)
        {
            int offset = 0, read;
            while (offset < count && (read = stream.Read(buffer, offset, count - offset)) > 0)
                offset += read;
            return offset == count;
        }

        private static void Send(Stream stream, byte[] tokens)
        {
            int offset = 0;
            byte packetID = 1;
            do
            {
                // Each packet holds at most 4096 bytes whatever packet size the client asked for
                // at login, where SQL Server uses the negotiated size.
                int length = Math.Min(PACKET_SIZE - 8, tokens.Length - offset);
                bool last = offset + length >= tokens.Length;
                int size = length + 8;
                stream.Write(new byte[] { REPLY, (byte)(last ? 0x01 : 0x00), (byte)(size >> 8), (byte)size, 0, 0, packetID++, 0 }, 0, 8);
                stream.Write(tokens, offset, length);
                offset += length;
            }
            while (offset < tokens.Length);
        }

        private static string LoginDatabase(byte[] login)
        {
            int offset = BitConverter.ToUInt16(login, 68), length = BitConverter.ToUInt16(login, 70);
            return length == 0 ? null : Encoding.Unicode.GetString(login, offset, 2 * length);
        }

        private SqliteConnection Database(string catalog)
        {
            lock (databases)
            {
                SqliteConnection db;
                // An unknown catalog is created empty on first use, where SQL Server refuses a
                // login to a database that does not exist.
                if (!databases.TryGetValue(catalog, out db))
                {
                    db = new SqliteConnection("Data Source=:memory:");
                    db.Open();
                    databases.Add(catalog, db);
                }
                return db;
            }
        }

        private void RunBatch(BinaryWriter reply, string catalog, string sql)
        {
            SqliteConnection db = Database(catalog);
            lock (db)
            {
                try
                {
                    // The batch is parsed as SQLite SQL, not T-SQL, so statements that SQLite does
                    // not accept fail here even though SQL Server would run them.
                    using (var command = new SqliteCommand(Regex.Replace(sql, @"\[?\bdbo\]?\.", "", RegexOptions.IgnoreCase), db))
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount > 0)
                                WriteResult(reply, reader);
                        }
                        while (reader.NextResult());
                        int affected = reader.RecordsAffected;
                        WriteDone(reply, (ushort)(affected < 0 ? 0 : 0x0010), 0, affected < 0 ? 0 : affected);
                    }
                }
                catch (SqliteException ex)
                {
                    string text = ex.Message.Replace("\r", "").Replace('\n', ' ');
                    int number = text.IndexOf("already exists", StringComparison.OrdinalIgnoreCase) >= 0 ? 2714
                        : text.IndexOf("unique", StringComparison.OrdinalIgnoreCase) >= 0 || text.IndexOf("primary key", StringComparison.OrdinalIgnoreCase) >= 0 ? 2627
                        : 50000;
                    WriteError(reply, number, text);
                }
            }
        }

        private static void WriteResult(BinaryWriter reply, SqliteDataReader reader)
        {
            int count = reader.FieldCount;
            var rows = new List<object[]>();
            while (reader.Read())
            {
                var row = new object[count];
                for (int i = 0; i < count; i++)
                    row[i] = Value(reader, i);
                rows.Add(row);
            }

            // a column is bigint when all its values are whole numbers, float when all are numbers, else nvarchar
            var kinds = new char[count];
            // SQL Server reports each column's declared type. Here a bit or int column comes back
            // as bigint, a datetime comes back as text, and strings past 4000 characters are cut.
            for (int i = 0; i < count; i++)
            {
                foreach (object[] row in rows)
                {
                    char kind = row[i] is long ? 'i' : row[i] is double ? 'f' : row[i] == null ? '\0' : 's';
                    if (kind == '\0' || kind == kinds[i])
                        continue;
                    kinds[i] = kinds[i] == '\0' ? kind : (kinds[i] != 's' && kind != 's') ? 'f' : 's';
                }
                if (kinds[i] == '\0')
                    kinds[i] = 's';
            }

            reply.Write((byte)0x81);
            reply.Write((ushort)count);
            for (int i = 0; i < count; i++)
            {
                reply.Write(0u);
                reply.Write((ushort)0x0001);
                if (kinds[i] == 'i')
                    reply.Write(new byte[] { 0x26, 8 });
                else if (kinds[i] == 'f')
                    reply.Write(new byte[] { 0x6D, 8 });
                else
                    reply.Write(new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 });
                string name = reader.GetName(i) ?? "";
                reply.Write((byte)name.Length);
                reply.Write(name.ToCharArray());
            }

            foreach (object[] row in rows)
            {
                reply.Write((byte)0xD1);
                for (int i = 0; i < count; i++)
                {
                    object value = row[i];
                    if (kinds[i] == 's')
                    {
                        if (value == null)
                        {
                            reply.Write((ushort)0xFFFF);
                            continue;
                        }
                        string text = Convert.ToString(value, CultureInfo.InvariantCulture);
                        if (text.Length > 4000)
                            text = text.Substring(0, 4000);
                        reply.Write((ushort)(2 * text.Length));
                        reply.Write(text.ToCharArray());
                    }
                    else if (value == null)
                        reply.Write((byte)0);
                    else
                    {
                        reply.Write((byte)8);
                        if (kinds[i] == 'i')
                            reply.Write((long)value);
                        else
                            reply.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    }
                }
            }
            WriteDone(reply, 0x0011, 0xC1, rows.Count);
        }

        private static object Value(SqliteDataReader reader, int i)
        {
            object value;
            try
            {
                value = reader.GetValue(i);
            }
            catch (FormatException)
            {
                value = reader.GetString(i);
            }
            if (value == null || value is DBNull)
                return null;
            if (value is bool || value is byte || value is short || value is int || value is long)
                return Convert.ToInt64(value);
            if (value is float || value is double || value is decimal)
                return Convert.ToDouble(value);
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static void WriteDone(BinaryWriter reply, ushort status, ushort command, long count)
        {
            reply.Write((byte)0xFD);
            reply.Write(status);
            reply.Write(command);
            reply.Write(count);
        }

        private static void WriteError(BinaryWriter reply, int number, string text)
        {
            const string server = "127.0.0.1";
            // Severity is always 16 and the line number always 1, unlike SQL Server, which reports
            // the error's own severity and line.
            reply.Write((byte)0xAA);
            reply.Write((ushort)(4 + 1 + 1 + 2 + 2 * text.Length + 1 + 2 * server.Length + 1 + 4));
            reply.Write(number);
            reply.Write((byte)1);
            reply.Write((byte)16);
            reply.Write((ushort)text.Length);
            reply.Write(text.ToCharArray());
            reply.Write((byte)server.Length);
            reply.Write(server.ToCharArray());
            reply.Write((byte)0);
            reply.Write(1);
            WriteDone(reply, 0x0002, 0, 0);
        }
    }
}
