/*
 * Base for encoders that sit between a Connection and the rest of the program.
 * Connection.RegisterEncoder calls Attach, after which that connection's reader thread pushes each
 * chunk through Receive into the subclass's Received. A subclass can raise ReceivedBytes through
 * OnReceivedEvent. Named settings live in Properties, and every assignment there calls the
 * subclass's PropertiesChanged.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Rendatro.Communication
{
    /// <summary>
    /// Bazowa klasa kodowania danych przesyłanych przez połączenie.
    /// </summary>
    public abstract class StreamEncoder
    {
        protected Encoding _textEncoding;
        protected Connection _provider;

        /// <summary>
        /// Zdarzenie z surowymi bajtami otrzymanymi z połączenia.
        /// </summary>
        public event Action<byte[]> ReceivedBytes;

        protected StreamEncoder()
        {
            // Properties exists before the derived constructor body runs. A value set from that
            // body calls PropertiesChanged before the rest of that body has run.
            Properties = new EncoderProperties(this);
        }

        /// <summary>
        /// Ustawienia kodowania według nazwy.
        /// </summary>
        public EncoderProperties Properties { get; private set; }

        public abstract Encoding TextEncoding { get; set; }

        protected abstract short Version { get; }

        protected abstract void Received(byte[] bytes);

        protected abstract void PropertiesChanged();

        protected abstract void RespondTimeout();

        protected void OnReceivedEvent(byte[] bytes)
        {
            if (ReceivedBytes != null)
                ReceivedBytes(bytes);
        }

        internal void Attach(Connection provider)
        {
            _provider = provider;
        }

        internal void Receive(byte[] bytes)
        {
            // This runs on the Connection's reader thread, so Received and any ReceivedBytes
            // handlers it triggers run there too.
            Received(bytes);
        }

        public class EncoderProperties
        {
            private readonly Dictionary<string, string> values = new Dictionary<string, string>();
            private readonly StreamEncoder owner;

            internal EncoderProperties(StreamEncoder owner)
            {
                this.owner = owner;
            }

            public string this[string name]
            {
                get
                {
                    string value;
                    // A name that was never set gives null, because TryGetValue leaves value at
                    // null.
                    values.TryGetValue(name, out value);
                    return value;
                }
                set
                {
                    values[name] = value;
                    // This is called on every assignment, even when the new value equals the old
                    // one.
                    owner.PropertiesChanged();
                }
            }
        }
    }
}
