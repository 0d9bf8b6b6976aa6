/*
 * Keeps one TCP link to a device described by an "Ethernet;host;port" string and passes each
 * received chunk to the registered StreamEncoder. Connect first drops any earlier link, parses the
 * string with ConnectionStringBuilder.TryParse, connects, and starts a background reader thread
 * bound to that one TcpClient. The client field is shared by callers and reader threads. It is
 * replaced and cleared under the sync lock, and a reader clears it only while it still holds that
 * reader's own client. Call RegisterEncoder before Connect, because chunks read while no encoder
 * is set are dropped.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace Rendatro.Communication
{
    /// <summary>
    /// Połączenie TCP z urządzeniem; odebrane dane przekazuje do zarejestrowanego kodowania.
    /// </summary>
    public class Connection
    {
        private TcpClient client;
        private StreamEncoder encoder;
        private readonly object sync = new object();

        /// <summary>
        /// Napis połączenia w formie "Ethernet;host;port".
        /// </summary>
        public string ConnectionString { get; set; }

        public bool IsConnected
        {
            get
            {
                // The field is copied once, so a Disconnect on another thread that sets it to null
                // cannot slip in between the null check and the Connected call.
                TcpClient current = client;
                return current != null && current.Connected;
            }
        }

        public void RegisterEncoder(StreamEncoder encoder)
        {
            this.encoder = encoder;
            // Attach stores this connection in the encoder's _provider, which is the encoder's way
            // back to the link.
            encoder.Attach(this);
        }

        /// <summary>
        /// Otwiera połączenie; gdy urządzenie nie odpowiada IsConnected pozostaje false.
        /// </summary>
        public void Connect()
        {
            // Closing the old client makes its reader thread's Read fail. That thread then sees a
            // different or null client and leaves the field alone.
            Disconnect();

            string host;
            int port;
            // An unparsable string returns without an exception, and IsConnected stays false.
            if (!ConnectionStringBuilder.TryParse(ConnectionString, out host, out port))
                return;

            TcpClient newClient = new TcpClient();
            try
            {
                newClient.Connect(host, port);
            }
            catch (SocketException)
            {
                // The client that failed to connect is closed so its socket is released. Only
                // SocketException is caught here.
                newClient.Close();
                return;
            }

            lock (sync)
                client = newClient;
            // The thread is a background thread, so it does not keep the process alive. The client
            // is passed as the argument, so the loop keeps working on this client even after the
            // field is replaced.
            Thread reader = new Thread(ReadLoop);
            reader.IsBackground = true;
            reader.Start(newClient);
        }

        public void Disconnect()
        {
            lock (sync)
            {
                if (client != null)
                    client.Close();
                client = null;
            }
        }

        /// <summary>
        /// Wysyła dane; false gdy brak połączenia lub zapis się nie powiódł.
        /// </summary>
        public bool SendConfirmed(byte[] data)
        {
            TcpClient current = client;
            if (current == null || !current.Connected)
                return false;
            try
            {
                // true only means the bytes were written to the stream. No reply from the device
                // is read or awaited here.
                current.GetStream().Write(data, 0, data.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void ReadLoop(object state)
        {
            TcpClient owner = (TcpClient)state;
            byte[] buffer = new byte[4096];
            try
            {
                NetworkStream input = owner.GetStream();
                int count;
                // Read returns 0 when the peer closes, and throws when the client is closed
                // locally. The exception is swallowed, so both cases end in the same cleanup.
                while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Each chunk gets its own array of exactly count bytes, because buffer is
                    // reused by the next Read.
                    byte[] chunk = new byte[count];
                    Array.Copy(buffer, chunk, count);
                    if (encoder != null)
                        encoder.Receive(chunk);
                }
            }
            catch (Exception)
            {
            }

            lock (sync)
            {
                owner.Close();
                // After a reconnect the field holds the newer client, so this check keeps an old,
                // late-ending reader from clearing it.
                if (client == owner)
                    client = null;
            }
        }
    }
}
