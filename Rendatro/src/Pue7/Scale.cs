using System;
using System.IO;
using Rendatro.Communication;
using Rendatro.Devices.PUE7;
using Rendatro.Devices.PUE7.Database;

namespace Rendatro.Pue7
{
    /// <summary>
    /// Wrapper around PUE connection
    /// </summary>
    public class Scale
    {
        /// <summary>
        /// Nazwa pliku konfiguracyjnego wagi.
        /// </summary>
        public const string CONFIG_FILENAME = "config.ini";

        #region - Properties -

        // data service
        public readonly TableCollection Tables;

        private Connection connection;
        private PUE7Encoder encoder;
        private IO.IniFile config;

        public event WagaNieOdpowiadaDelegate WagaNieOdpowiada;
        /// <summary>
        /// Raised whenever a request to the scale gets no valid response, with the table that was
        /// being processed.
        /// </summary>
        private void OnWagaNieOdpowiada(TablesForRead tabela)
        {
            if (WagaNieOdpowiada != null)
                WagaNieOdpowiada(this, tabela);
        }
        /// <summary>
        /// Gets underlying connection stream object.
        /// </summary>
        public Rendatro.Communication.Connection Connection
        {
            get { return connection; }
        }
        /// <summary>
        /// Gets encoder object.
        /// </summary>
        public Rendatro.Devices.PUE7.PUE7Encoder Provider
        {
            get { return encoder; }
        }
        /// <summary>
        /// Gets or sets a value indicating ConnectionString.
        /// </summary>
        public string ConnectionString
        {
            get { return connection.ConnectionString; }
            set
            {
                // An invalid connection string is ignored without an error, and nothing is saved.
                if (!ConnectionStringBuilder.IsValid(value))
                    return;
                connection.ConnectionString = value;
                // Every change writes both the address and the connection string to config.ini.
                ConfigSave();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating ScaleAddress.
        /// </summary>
        public byte ScaleAddress
        {
            get { return encoder.ScaleAddress; }
            set
            {
                encoder.ScaleAddress = value;
                ConfigSave();
            }
        }
        /// <summary>
        /// Both keys are always written together under the SCALE section, from the live encoder and
        /// connection values.
        /// </summary>
        private void ConfigSave()
        {
            config.Set("SCALE", "ScaleAddress", encoder.ScaleAddress.ToString());
            config.Set("SCALE", "ConnectionString", connection.ConnectionString);
            config.Save();
        }

        private string name;
        /// <summary>
        /// Gets name of the scale.
        /// </summary>
        public string Name
        {
            get { return name; }
        }
        private string path;
        /// <summary>
        /// Gets path to the scale directory.
        /// </summary>
        public string Path
        {
            get { return path; }
        }
        #endregion
        #region - Internal -
        /// <summary>
        /// Initializes a new instance of the Scale class.
        /// </summary>
        /// <param name="parentPath">Path to the parent directory.</param>
        /// <param name="name">Name of the scale directory.</param>
        internal Scale(string parentPath, string name) : this(parentPath, name, 0x00, null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the Scale class.
        /// </summary>
        /// <param name="parentPath">Path to the parent directory.</param>
        /// <param name="name">Name of the scale directory.</param>
        internal Scale(string parentPath, string name, byte address, string connectionString)
        {
            this.name = name;
            path = System.IO.Path.Combine(parentPath, name);

            // The directory must exist before the IniFile for config.ini is created in it.
            System.IO.Directory.CreateDirectory(path);
            config = new Rendatro.IO.IniFile(GetConfigFileName());
            encoder = new PUE7Encoder();
            connection = new Connection();

            // Only a new scale passes a connection string. Its values are saved first and then
            // read back by the same code as an existing scale. Missing keys default to address 1
            // and the Ethernet string below. byte.Parse throws on a stored address that is not a
            // number from 0 to 255.
            if (connectionString != null)
            {// Zapis wlasciwosci naselkich
                config.Set("SCALE", "ScaleAddress", address.ToString());
                config.Set("SCALE", "ConnectionString", connectionString);
                config.Save();
            }

            // Ustaw wlasciwosci w kontrolkach polaczenia
            encoder.ScaleAddress = byte.Parse(config.Get("SCALE", "ScaleAddress", "1"));
            connection.ConnectionString = config.Get("SCALE", "ConnectionString", "Ethernet;10.10.10.10;4001");

            // Podepnij kodowanie PUE do polaczenia
            connection.RegisterEncoder(encoder);

            // Tables is created last, after the encoder is registered on the connection, because
            // TableCollection receives this instance.
            Tables = new TableCollection(this);
        }
        #endregion
        #region - Download -

        /// <summary>
        /// Downloads (overrides local file) all tables from the scale.
        /// </summary>
        public bool Download(bool updateFile)
        {
            Table[] tables = new Table[Tables.Count];
            int idx = 0;
            foreach (Table t in Tables)
                tables[idx++] = t;

            return Download(updateFile, tables);
        }
        /// <summary>
        /// Downloads (overrides local file) selected tables from the scale.
        /// </summary>
        public bool Download(bool updateFile, params TablesForRead[] tables)
        {
            // Null or empty input returns false without connecting.
            if (tables == null || tables.Length < 1)
                return false;

            Table[] nameTables = new Table[tables.Length];
            for (int i = 0; i < tables.Length; i++)
                nameTables[i] = Tables[tables[i]];

            return Download(updateFile, nameTables);
        }
        /// <summary>
        /// Downloads (overrides local file) selected tables from the scale.
        /// </summary>
        public bool Download(bool updateFile, params string[] tables)
        {
            if (tables == null || tables.Length < 1)
                return false;

            Table[] nameTables = new Table[tables.Length];
            for (int i = 0; i < tables.Length; i++)
                nameTables[i] = Tables[tables[i]];

            return Download(updateFile, nameTables);
        }
        /// <summary>
        /// Downloads (overrides local file) selected tables from the scale.
        /// </summary>
        public bool Download(bool updateFile, Table table)
        {
            if (table == null)
                return false;
            return Download(updateFile, new Table[] { table });
        }
        /// <summary>
        /// Downloads (overrides local file) selected tables from the scale.
        /// </summary>
        public bool Download(bool updateFile, params Table[] tables)
        {
            if (tables == null || tables.Length < 1)
                return false;

            // The connection is opened only if it was closed, and the finally block closes it only
            // in that case. A connection the caller opened stays open.
            bool wasOpened = connection.IsConnected;
            if (!wasOpened)
                connection.Connect();
            // If Connect leaves the connection closed, the call returns false and no table is
            // touched.
            if (!connection.IsConnected)
                return false;

            bool result = true;
            try
            {
                foreach (Table table in tables)
                {
                    // The first failing table stops the loop. Tables before it stay downloaded and
                    // later tables are not attempted.
                    if (-1 == DownloadInternal(table, updateFile))
                    {
                        result = false;
                        break;
                    }
                }
            }
            finally
            {
                if (!wasOpened)
                    connection.Disconnect();
            }

            return result;
        }
        /// <summary>
        /// Returns -1 on failure, 0 for an empty scale table, and otherwise the number of local
        /// rows.
        /// </summary>
        private int DownloadInternal(Table table, bool updateFile)
        {
            // The row count arrives boxed in Response.Param. It is unboxed as long and then
            // narrowed to int, so a boxed value of any other type throws InvalidCastException.
            DatabaseContext context = encoder.RequestDB.Count(table.TableID, 1000);
            // Verify context is valid
            if (context.Response == null || !context.IsResponseOK())
            {
                System.Diagnostics.Debug.Print("DownloadInternal.Err->Table: {0} Count.ResponseState: {1}", table.TableID, context.ResponseState);
                OnWagaNieOdpowiada(table.TableID);
                return -1;
            }
            // Get number of table rows in the scale
            int count = (int)((long)context.Response.Param);

            // Logging
            System.Diagnostics.Debug.Print("DownloadInternal->Table: {0} Count: {1}", table.TableID, count);

            // An empty scale table also empties the local table, and with updateFile also the
            // local file.
            if (count < 1)
            {
                table.ClearRows();
                if (updateFile)
                    table.Update();
                return 0;
            }

            // Create ProgressEventArgs to indicate state of data received
            ProgressEventArgs eventArgs = new ProgressEventArgs(table, ProgressEventArgs.ProgressDirection.Download, count);
            // Clear all rows
            table.ClearRows();
            // Send ProgressEventArgs
            Manager.OnProgress(this, eventArgs);
            // Every progress event is followed by Sleep(1). A 500-row table therefore spends at
            // least about 0.5 s in these sleeps.
            System.Threading.Thread.Sleep(1);

            // The first event keeps its initial State, and every event after it reports Work.
            eventArgs.State = ProgressEventArgs.ProgressState.Work;

            // Read all records from table one-by-one
            for (int i = 0; i < count; i++)
            {
                // Rows are read by position from 0 to count-1. The count is taken once, so changes
                // on the scale during the download are not seen.
                context = encoder.RequestDB.ReadByPosition(table.TableID, i, 1000);
                // Verify context is valid
                if (context.Response != null && context.IsResponseOK())
                {
                    // Each row comes as a Base64 string and is decoded to bytes before
                    // deserialization.
                    string data = (string)context.Response.Param;
                    byte[] input = Rendatro.Streaming.Utility.Base64Decode(data);
                    var rowData = table.InternalNewRow();
                    // A row that fails to deserialize returns -1 without raising WagaNieOdpowiada
                    // or a Complete event. Rows already added stay in memory.
                    if (!rowData.Serializer.Deserialize(input))
                        return -1;
                    table.InternalAddRow(rowData);

                    // Next #
                    eventArgs.Value += 1;
                    // Send ProgressEventArgs
                    Manager.OnProgress(this, eventArgs);
                    System.Threading.Thread.Sleep(1);
                }
                else
                {
                    System.Diagnostics.Debug.Print("DownloadInternal.Err->TableRecord: {0} Count.ResponseState: {1}", table.TableID, context.ResponseState);
                    OnWagaNieOdpowiada(table.TableID);
                    return -1;
                }
            }

            // The file is written only after every row is read. A failed download changes the
            // in-memory table but leaves the file as it was.
            if (updateFile)
                table.Update();

            // Send ProgressEventArgs
            eventArgs.State = ProgressEventArgs.ProgressState.Complete;
            Manager.OnProgress(this, eventArgs);

            return table.RowsCount();
        }
        #endregion
        #region - Upload -

        /// <summary>
        /// Uploads (overrides scale data) all known tables to the scale.
        /// </summary>
        public bool Upload(bool fromFile)
        {
            // Only TablesReadWrite names are uploaded, so read-only tables never reach
            // UploadInternal, which throws for them.
            string[] names = Enum.GetNames(typeof(TablesReadWrite));
            Table[] tables = new Table[names.Length];
            int idx = 0;

            foreach (string s in names)
                tables[idx++] = Tables[s];

            return Upload(fromFile, tables);
        }
        /// <summary>
        /// Uploads (overrides scale data) selected tables to the scale.
        /// </summary>
        public bool Upload(bool fromFile, params TablesReadWrite[] tableIDs)
        {
            if (tableIDs == null || tableIDs.Length < 1)
                return false;

            Table[] tables = new Table[tableIDs.Length];
            for (int i = 0; i < tableIDs.Length; i++)
                tables[i] = Tables[tableIDs[i].ToString()];

            return Upload(fromFile, tables);
        }
        /// <summary>
        /// Uploads (overrides scale data) selected tables to the scale.
        /// </summary>
        public bool Upload(bool fromFile, params string[] tableNames)
        {
            if (tableNames == null || tableNames.Length < 1)
                return false;

            Table[] tables = new Table[tableNames.Length];
            for (int i = 0; i < tableNames.Length; i++)
                tables[i] = Tables[tableNames[i]];

            return Upload(fromFile, tables);
        }
        /// <summary>
        /// Uploads (overrides scale data) selected tables to the scale.
        /// </summary>
        public bool Upload(bool fromFile, Table table)
        {
            if (table == null)
                return false;
            return Upload(fromFile, new Table[] { table });
        }
        /// <summary>
        /// Uploads (overrides scale data) selected tables to the scale.
        /// </summary>
        public bool Upload(bool fromFile, params Table[] tables)
        {
            if (tables == null || tables.Length < 1)
                return false;

            // The connection is handled the same way as in Download: it is opened only if closed
            // and closed only if it was opened here.
            bool wasOpened = connection.IsConnected;
            if (!wasOpened)
                connection.Connect();
            if (!connection.IsConnected)
                return false;

            bool result = true;
            try
            {
                foreach (Table table in tables)
                {
                    // The first failing table stops the upload, and later tables are not sent.
                    if (-1 == UploadInternal(table, fromFile))
                    {
                        result = false;
                        break;
                    }
                }
            }
            finally
            {
                if (!wasOpened)
                    connection.Disconnect();
            }

            return result;
        }
        /// <summary>
        /// Returns -1 on failure, 0 if the local table is empty, and otherwise the local row count.
        /// </summary>
        private int UploadInternal(Table table, bool fromFile)
        {
            // Unlike the other failures, this throws instead of returning -1. The exception leaves
            // Upload after its finally block has run.
            if (table.IsReadOnly)
                throw new ArgumentException("Ta tabela jest tylko do odczytu.", "table");

            if (fromFile)
                table.Fill();

            // The lock keeps the row count and the InternalRows array consistent while they are
            // sent.
            lock (table.SyncRoot)
            {
                // Gather data from the table
                int count = table.RowsCount();
                // An empty local table returns before Erase, so the table on the scale keeps its
                // data.
                if (count < 1)
                    return 0;

                // TableID is reinterpreted as TablesReadWrite by its numeric value.
                TablesReadWrite tid = (TablesReadWrite)table.TableID;
                // Step 1. Erase all rows from the table, so the table will be empty
                DatabaseContext context = encoder.RequestDB.Erase(tid, 1000);
                // Verify context is valid
                if (context.Response == null || !context.IsResponseOK())
                {
                    System.Diagnostics.Debug.Print("UploadInternal.Err->Table: {0} Erase.ResponseState: {1}", tid, context.ResponseState);
                    OnWagaNieOdpowiada(table.TableID);
                    return -1;
                }
                // Logging
                System.Diagnostics.Debug.Print("UploadInternal->Table: {0} Count: {1}", table.TableID, count);

                // Step 3. Push current table rows do the scale
                ProgressEventArgs eventArgs = new ProgressEventArgs(table, ProgressEventArgs.ProgressDirection.Upload, count);
                // Send ProgressEventArgs
                Manager.OnProgress(this, eventArgs);
                // The first event keeps its initial State, and every row event after it reports
                // Work.
                eventArgs.State = ProgressEventArgs.ProgressState.Work;

                // Write each record computed when rows were added into the table
                Rendatro.Streaming.SequentialSerializer[] rows = table.InternalRows;
                // The scale table is already erased at this point. If an Add fails, the scale
                // holds only the rows sent so far and no Update is sent.
                for (int i = 0; i < count; i++)
                {
                    context = encoder.RequestDB.Add(tid, rows[i], 1000);
                    if (context.Response != null && context.IsResponseOK())
                    {// Next #
                        eventArgs.Value += 1;
                        // Send ProgressEventArgs
                        Manager.OnProgress(this, eventArgs);
                    }
                    else
                    {
                        System.Diagnostics.Debug.Print("UploadInternal.Err->Table+recerd: {0} Erase.ResponseState: {1}", tid, context.ResponseState);
                        OnWagaNieOdpowiada(table.TableID);
                        return -1;
                    }
                }

                // Stage 4. Push change to the database memory
                context = encoder.RequestDB.Update(tid, 3000);
                // The changes are committed to the scale's database only by this Update. A failure
                // here still returns -1 after all rows were added.
                if (context.Response == null || !context.IsResponseOK())
                {
                    System.Diagnostics.Debug.Print("UploadInternal.Err->Table: {0} Update.ResponseState: {1}", tid, context.ResponseState);
                    OnWagaNieOdpowiada(table.TableID);
                    return -1;
                }

                // Send ProgressEventArgs
                eventArgs.State = ProgressEventArgs.ProgressState.Complete;
                Manager.OnProgress(this, eventArgs);
            }

            return table.RowsCount();
        }
        #endregion

        /// <summary>
        /// Erases all records within the table of the scale.
        /// </summary>
        public bool EraseTable(TablesReadWrite tableID)
        {
            // Erase followed by Update, the same commit sequence as Upload. The connection is not
            // opened here, and a failure returns false without raising WagaNieOdpowiada.
            DatabaseContext context = encoder.RequestDB.Erase(tableID, 1000);
            if (context.Response == null || !context.IsResponseOK())
                return false;

            context = encoder.RequestDB.Update(tableID, 3000);
            return context.Response != null && context.IsResponseOK();
        }
        /// <summary>
        /// Does as the EraseTable(TablesReadWrite tableID) but for specified table by name.
        /// </summary>
        public bool EraseTable(string tableName)
        {
            // Enum.Parse throws ArgumentException for a name that is not a TablesReadWrite member.
            TablesReadWrite tid = (TablesReadWrite)Enum.Parse(typeof(TablesReadWrite), tableName);
            return EraseTable(tid);
        }
        #region - Static -

        internal void DeleteScale()
        {
            // The scale is disconnected before its directory is removed. The recursive delete also
            // removes config.ini.
            connection.Disconnect();
            System.IO.Directory.Delete(Path, true);
        }

        /// <summary>
        /// Gets a value indicating whether the scale has a configuration assigned.
        /// </summary>
        public bool HasConfiguration()
        {
            // A scale directory counts as configured only when config.ini exists in it.
            // ScaleCollection skips directories without one.
            return System.IO.File.Exists(GetConfigFileName());
        }
        /// <summary>
        /// Gets a configuration file name.
        /// </summary>
        public string GetConfigFileName()
        {
            return System.IO.Path.Combine(Path, CONFIG_FILENAME);
        }
        #endregion
    }
}
