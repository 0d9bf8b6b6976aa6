/*
 * Builds and parses text frames made of one direction character, the address as two hex
 * characters, each field followed by a tab, a two-character hex checksum over everything before
 * it, and a carriage return plus line feed. The public constructor assembles and encodes a frame
 * through FinalizeFrame. Create parses received text, checking length, terminator, direction,
 * checksum and address before splitting the fields. A frame can also be read as a response whose
 * state is the number in its last field.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;

namespace Rendatro.Streaming
{
    public class RendatroFrame : IFrameContent, IResponseState
    {
        public static readonly Encoding ContentASCIIEncoding = Encoding.UTF8;
        public const string SEPARATOR = "\t";
        public const string EndOfFrame = "\r\n";

        #region Protected
        protected FrameDirection direction;
        protected byte address;
        protected List<string> fields;
        protected byte checkSum;
        protected byte[] contentBytes;
        protected int responseState;
        #endregion

        public readonly IFrameContent Content;

        /// <summary>
        /// The frame is its own Content, and int.MinValue marks the response state as not yet
        /// parsed.
        /// </summary>
        protected RendatroFrame()
        {
            Content = this;
            responseState = int.MinValue;
        }

        public RendatroFrame(FrameDirection direction, byte address, params string[] fields)
            : this()
        {
            if (fields == null)
                throw new FrameException(FrameError.ArgumentIsNull, "Params can't be null", "fields");

            this.direction = direction;
            this.address = address;
            this.fields = new List<string>();
            if (!(fields == null || fields.Length <= 0))
            {
                this.fields.AddRange(fields);
            }

            contentBytes = FinalizeFrame(this);
        }

        #region Properties

        public virtual FrameDirection Direction
        {
            get { return direction; }
        }

        public byte Address
        {
            get
            {
                return address;
            }
        }

        public string[] Fields
        {
            get { return fields.ToArray(); }
        }

        public byte CheckSum
        {
            get { return checkSum; }
        }
        #endregion

        #region IFrameContent Members

        string IFrameContent.AsString
        {
            get
            {
                if (contentBytes == null)
                    throw new FrameException(FrameError.ArgumentIsNull, null, "contentBytes");
                return ContentASCIIEncoding.GetString(contentBytes);
            }
        }

        byte[] IFrameContent.AsBinary
        {
            get
            {
                if (contentBytes == null)
                    throw new FrameException(FrameError.ArgumentIsNull, null, "contentBytes");
                return (byte[])contentBytes.Clone();
            }
        }

        #endregion

        #region Create

        public static RendatroFrame Create(FrameDirection direction, byte address, params string[] fields)
        {
            if (fields == null)
                throw new FrameException(FrameError.ArgumentIsNull, "can't be bull", "fields");
            return new RendatroFrame(direction, address, fields);
        }

        /// <summary>
        /// A null field becomes an empty field, since only the separator is added. The final check
        /// adds a separator only when the field list is empty, which gives the shortest frame of
        /// eight characters. Parsing that frame back yields one empty field rather than none.
        /// </summary>
        private static byte[] FinalizeFrame(RendatroFrame frame)
        {
            string content = ((char)frame.direction).ToString();
            content += Utility.ToHex(frame.address);

            foreach (string field in frame.fields)
            {
                if (field == null)
                {
                    content += SEPARATOR;
                    continue;
                }
                content += field + SEPARATOR;
            }
            if (!content.EndsWith(SEPARATOR)) content += SEPARATOR;

            // The checksum covers the direction, the address and all fields with their separators,
            // but not itself or the terminator.
            frame.checkSum = Utility.ComputeXOR(ContentASCIIEncoding.GetBytes(content));
            content += Utility.ToHex(frame.checkSum) + EndOfFrame;

            return ContentASCIIEncoding.GetBytes(content);
        }

        public static RendatroFrame TryCreate(byte[] content)
        {
            if (content == null || content.Length < 1) return null;
            return Create(ContentASCIIEncoding.GetString(content));
        }

        public static RendatroFrame TryCreate(string content)
        {
            if (content == null || content.Length < 1) return null;
            return Create(content);
        }

        public static RendatroFrame Create(byte[] content)
        {
            if (content == null)
                throw new FrameException(FrameError.ArgumentIsNull, null, "content");
            return Create(ContentASCIIEncoding.GetString(content));
        }

        public static RendatroFrame Create(string content)
        {
            if (content == null)
                throw new FrameException(FrameError.ArgumentIsNull, null, "content");

            // Eight characters is the shortest frame FinalizeFrame can emit: direction, two
            // address digits, one separator, two checksum digits and the terminator.
            if (content.Length < 8)
                throw new FrameException(FrameError.OutOfRange, "content.Length is too short", "content");

            if (!content.EndsWith(EndOfFrame))
                throw new FrameException(FrameError.EndOfFrame, "content has incorrect EndOfFrame", "content");

            byte[] contentBytes = ContentASCIIEncoding.GetBytes(content);

            if (!(contentBytes[0] >= (byte)FrameDirection.Request && contentBytes[0] <= (byte)FrameDirection.NetCount))
                throw new FrameException(FrameError.Direction, "content has incorrect Direction", "content");

            // The last four bytes are the checksum digits and the terminator, all single-byte
            // characters in UTF-8. Byte and character offsets therefore agree for them even when
            // fields hold multi-byte text.
            byte calculatedCheckSum = Utility.ComputeXOR(contentBytes, 0, contentBytes.Length - 4);
            byte receivedCheckSum = 0;
            try { receivedCheckSum = Utility.GetByte(content.Substring(content.Length - 4, 2)); }
            catch (Exception ex) { throw new FrameException(FrameError.CheckSum, "Source CheckSum is corrupted", "content", ex); }

            if (calculatedCheckSum != receivedCheckSum)
                throw new FrameException(FrameError.CheckSum, "CheckSum is not equal");

            byte deviceAddress = 0;
            try { deviceAddress = Utility.GetByte(content.Substring(1, 2)); }
            catch (Exception ex)
            {
                throw new FrameException(FrameError.DeviceAddress, "content has incorrect Address",
                    null, ex);
            }

            // Skips the direction and address at the start, and the trailing separator, checksum
            // and terminator at the end. For a frame of length 11 holding direction, 0A, x, tab,
            // y, tab, two checksum digits and the terminator, this takes 3 characters from index
            // 3, x tab y, which splits into x and y.
            string contentFields = content.Substring(3, content.Length - 8);
            string[] fields = contentFields.Split(new string[] { SEPARATOR }, StringSplitOptions.None);

            RendatroFrame record = new RendatroFrame();
            record.direction = (FrameDirection)contentBytes[0];
            record.address = deviceAddress;
            record.fields = new List<string>(fields);
            record.checkSum = calculatedCheckSum;
            record.contentBytes = contentBytes;

            return record;
        }

        #endregion

        #region IResponse
        /// <summary>
        /// Request frames have no response state and return null. Otherwise the last field is
        /// parsed once as an integer and cached. If parsing fails, including for an empty field
        /// list, null is returned and the sentinel stays, so a later call tries again.
        /// </summary>
        public IResponseState AsResponse
        {
            get
            {
                if (direction == FrameDirection.Request)
                    return null;

                if (this.responseState == int.MinValue)
                {
                    try { this.responseState = int.Parse(fields[fields.Count - 1]); }
                    catch { return null; }
                }

                return this;
            }
        }

        int IResponseState.Value
        {
            get
            {
                return this.responseState;
            }
        }

        /// <summary>
        /// Zero and positive values count as success, so a last field of 0 is OK and -3 is not.
        /// </summary>
        bool IResponseState.IsOK
        {
            get
            {
                return this.responseState > -1;
            }
        }

        ResponseState IResponseState.State
        {
            get
            {
                return (ResponseState)this.responseState;
            }
        }
        #endregion
    }
}
