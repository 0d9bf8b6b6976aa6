/*
 * Runs a one-request-at-a-time request/reply protocol with a scale over a text stream. Database
 * and synchronisation calls build a frame of string fields (command group first), send it through
 * SendAndWait and block on a context until a reply or the timeout. Received decodes incoming bytes
 * into a bounded buffer and cuts out frames that run from a direction character to the
 * end-of-frame marker. ReceivedFrameInternal matches each response against the single in-flight
 * context by its leading fields, completes that context and raises the events. queueRequest admits
 * one sender at a time, and syncCurrentContext guards currentContext, which both the sending and
 * receiving threads use.
 */
using Rendatro.Communication;
using Rendatro.Streaming;
using System;
using System.Collections.Generic;
using Rendatro.Devices.PUE7.Database;
using Rendatro.Devices.PUE7.Synchronizer;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;

namespace Rendatro.Devices.PUE7
{
    public class PUE7Encoder : StreamEncoder, Database.IDatabaseRequest, Synchronizer.ISynchRequest
    {
        #region Properties

        /// <summary>
        /// Property key holding the scale address as text; the constructor seeds it with "1" and
        /// PropertiesChanged parses it into scaleAddress.
        /// </summary>
        private const string PARAM_ScaleAddress = "SCARD";

        #endregion

        #region Events

        /// <summary>
        /// outOfContext is true when the frame is not a response, no request is in flight, or its
        /// leading fields differ from the pending request.
        /// </summary>
        public delegate void ReceivedEventHandler(RendatroFrame frame, bool outOfContext);
        public event ReceivedEventHandler ReceivedFrame;

        public delegate void ResponseEventHandler<TResponse>(TResponse response)
            where TResponse : ResponseBase;

        public event ResponseEventHandler<DatabaseResponse> ResponseDatabase;

        public event ResponseEventHandler<SynchResponse> ResponseSynch;

        #endregion

        #region Public methods

        public PUE7Encoder()
        {
            _textEncoding = Encoding.UTF8;
            this.Properties[PARAM_ScaleAddress] = "1";
        }

        void ReceivedFrameInternal(RendatroFrame frame)
        {
            if (frame.Direction != FrameDirection.Response)
            {
                this.FrameOutOfContext(frame);
                return;
            }

            // Field 0 carries the command group as a decimal byte; it is parsed before the lock is
            // taken.
            CommandGroup group = (CommandGroup)byte.Parse(frame.Fields[0]);

            lock (this.syncCurrentContext)
            {
                if (this.currentContext == null)
                    this.FrameOutOfContext(frame);
                else if (this.currentContext.Request.Fields[0] != frame.Fields[0])
                    this.FrameOutOfContext(frame);
                else
                {
                    // Number of leading fields that must match the request. Database frames are
                    // [group, table, operation, param], so group, table and operation are
                    // compared; a reply for the same table but a different operation is out of
                    // context. Other groups compare group and command only.
                    int length;
                    switch (group)
                    {
                        case CommandGroup.CmdDatabase:
                            length = 3;
                            break;

                        case CommandGroup.CmdBasic:
                        default:
                            length = 2;
                            break;
                    }

                    // If either frame has fewer fields than the key, the frame is treated as out
                    // of context instead of being indexed past its end.
                    if (this.currentContext.Request.Fields.Length < length ||
                        frame.Fields.Length < length)
                        this.FrameOutOfContext(frame);
                    else
                    {
                        bool equals = true;
                        for (int i = 0; i < length; i++)
                        {
                            if (this.currentContext.Request.Fields[i] != frame.Fields[i])
                            {
                                equals = false;
                                break;
                            }
                        }

                        if (equals)
                        {
                            // Sets the context's wait handle, which wakes SendAndWait; that thread
                            // can clear currentContext only after this lock is released.
                            this.currentContext.SetResponse(frame);

                            if (ReceivedFrame != null)
                                ReceivedFrame(frame, false);
                        }
                        else
                        {
                            this.FrameOutOfContext(frame);
                        }
                    }
                }


                #region Command handlers

                // These events fire for every response frame of the group, matched or not. They
                // run on the receiving thread while syncCurrentContext is held, and each handler
                // gets a new response object, separate from the one stored in the context.
                switch (group)
                {
                    case CommandGroup.CmdDatabase:
                        if (this.ResponseDatabase != null)
                            this.ResponseDatabase(new DatabaseResponse(frame));
                        break;

                    case CommandGroup.CmdSynch:
                        if (this.ResponseSynch != null)
                            this.ResponseSynch(new SynchResponse(frame));
                        break;

                    default: break;
                }

                #endregion

            }

        }

        void FrameOutOfContext(RendatroFrame frame)
        {
            if (ReceivedFrame != null)
                ReceivedFrame(frame, true);
        }

        #endregion

        #region Internal

        /// <summary>
        /// Keeps decoded text between Received calls so a frame split across reads can be
        /// reassembled; its maximum capacity is 1,000,000 characters.
        /// </summary>
        StringBuilder buffer = new StringBuilder(0, 1000000);

        /// <summary>
        /// Address written into every request frame; it can be replaced by PropertiesChanged or by
        /// the ScaleAddress setter.
        /// </summary>
        byte scaleAddress = 0x01;
        /// <summary>
        /// Starts signalled so the first sender passes at once; being auto-reset, it admits one
        /// request at a time until Set is called again.
        /// </summary>
        AutoResetEvent queueRequest = new AutoResetEvent(true);
        object syncCurrentContext = new object();
        Streaming.ContextBase currentContext;

        /// <summary>
        /// The caller reads the outcome from the context afterwards. It ends as CommDisconnected,
        /// CommBusy (gate not free within 300 ms), CommError (send not confirmed), RespondExist, or
        /// RespondTimeout.
        /// </summary>
        internal void SendAndWait(Streaming.ContextBase context, int timeout)
        {
            context.Timeout = timeout;

            if (!_provider.IsConnected)
            {
                context.SetReturn(ContextState.CommDisconnected);
                return;
            }

            if (!queueRequest.WaitOne(300, false))
            {
                context.SetReturn(ContextState.CommBusy);
                return;
            }

            {
                // Sending and publishing currentContext happen under the receive lock, so a fast
                // reply cannot be matched before currentContext is assigned and dropped as out of
                // context.
                lock (syncCurrentContext)
                {
                    if (!_provider.SendConfirmed(context.Request.Content.AsBinary))
                    {
                        context.SetReturn(ContextState.CommError);
                        // The gate is released on this early return as well; without it every
                        // later request would end as CommBusy.
                        queueRequest.Set();
                        return;
                    }

                    currentContext = context;
                }

                // The wait happens outside the lock because the receiving path needs that lock to
                // deliver the reply.
                context.WaitForResponse();

                lock (syncCurrentContext)
                {
                    currentContext = null;
                }

                queueRequest.Set();
            }
        }

        protected override void Received(byte[] bytes)
        {
            base.OnReceivedEvent(bytes);

            if (bytes != null && bytes.Length > 0)
            {
                // A single chunk larger than the buffer's maximum capacity is discarded whole.
                if (bytes.Length > buffer.MaxCapacity)
                    return;

                try
                {
                    buffer.Append(this._textEncoding.GetString(bytes));
                }
                catch
                {
                    // If appending fails, for example when the buffer would exceed its capacity,
                    // earlier unfinished text is dropped and only this chunk is kept.
                    buffer.Length = 0;
                    buffer.Append(this._textEncoding.GetString(bytes));
                }

            }

            // Extracts every complete frame in the buffer; it stops when no start character is
            // left or the last frame is still incomplete.
            while (true)
            {
                string content = buffer.ToString();

                int idxStart = content.IndexOfAny(new char[] { (char)FrameDirection.Response, (char)FrameDirection.Request });

                if (idxStart < 0)
                {
                    // Text with no direction character cannot start a frame, so all of it is
                    // discarded.
                    buffer.Length = 0;
                    break;
                }

                int idxEnd = content.IndexOf(RendatroFrame.EndOfFrame);
                if (idxEnd < 0)
                {
                    // An incomplete frame stays in the buffer until a later call delivers its end
                    // marker.
                    break;
                }

                if (idxEnd < idxStart)
                {
                    // An end marker before any start character closes a fragment with no usable
                    // start; removing through that marker lets the next pass find the frame that
                    // follows.
                    buffer.Remove(0, idxEnd + RendatroFrame.EndOfFrame.Length);
                }
                else
                {
                    // The frame runs from the start character through the end marker inclusive;
                    // any text before the start character is removed together with it.
                    string frameContent = buffer.ToString(idxStart, idxEnd - idxStart + RendatroFrame.EndOfFrame.Length);
                    buffer.Remove(0, idxEnd + RendatroFrame.EndOfFrame.Length);

                    try
                    {
                        RendatroFrame frame = RendatroFrame.Create(frameContent);
                        this.ReceivedFrameInternal(frame);
                    }
                    catch (FrameException fEx)
                    {
                        // A malformed frame is logged and skipped, and the loop goes on with the
                        // rest of the buffer.
                        Debug.Print("RendatroFrame.Create(Exception): {0}", fEx.ToString());
                    }
                }
            }



        }

        protected sealed override void PropertiesChanged()
        {

            try
            {
                // Text that is not a byte falls back to address 1; for example "300" overflows a
                // byte and gives 1.
                this.scaleAddress = byte.Parse(
                    this.Properties[PARAM_ScaleAddress], System.Globalization.NumberStyles.Integer);
            }
            catch
            {
                scaleAddress = 1;
            }
        }

        protected override void RespondTimeout()
        {

        }

        protected override short Version
        {
            get
            {
                return 1;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Assignments are ignored, so the encoding stays UTF-8 as set in the constructor.
        /// </summary>
        public override Encoding TextEncoding
        {
            get { return _textEncoding; }
            set { }
        }

        public byte ScaleAddress
        {
            get { return this.scaleAddress; }
            // The Properties entry is not updated here, so a later PropertiesChanged call reparses
            // it and overwrites this value.
            set { this.scaleAddress = value; }
        }

        #endregion

        #region IDatabase

        /// <summary>
        /// Returns this object typed as the interface so callers can reach its explicitly
        /// implemented methods.
        /// </summary>
        public Database.IDatabaseRequest RequestDB
        {
            get { return this; }
        }

        /// <summary>
        /// Lays out [group, table, operation] plus a fourth field only when param is non-empty.
        /// Count gives three fields, and DeleteByID with id 42 adds "42". An empty record string in
        /// Add or Replace is therefore omitted.
        /// </summary>
        Streaming.RendatroFrame BuildRequestDB(OperationDB oper, byte table, string param)
        {
            int length = 3;
            if (!string.IsNullOrEmpty(param))
                length = 4;

            string[] data = new string[length];
            data[0] = ((byte)CommandGroup.CmdDatabase).ToString();
            data[1] = table.ToString();
            data[2] = ((byte)oper).ToString();
            if (length == 4)
                data[3] = param;

            RendatroFrame frame = new RendatroFrame(
                FrameDirection.Request, // Source
                this.ScaleAddress,      // Address
                data
                );

            return frame;
        }

        /// <summary>
        /// Like the other database calls, this blocks for up to the timeout in SendAndWait and
        /// returns the context, whose ContextState and Response hold the result.
        /// </summary>
        DatabaseContext Database.IDatabaseRequest.Add(TablesReadWrite table, string recordBase64, int timeout)
        {
            RendatroFrame frame = BuildRequestDB(OperationDB.cmdAdd, (byte)table, recordBase64);

            DatabaseContext context = new DatabaseContext(frame);
            this.SendAndWait(context, timeout);

            return context;
        }

        DatabaseContext Database.IDatabaseRequest.Add(TablesReadWrite table, Streaming.SequentialSerializer dataRecord, int timeout)
        {
            // The record is serialised, Base64-encoded and passed to the string overload.
            return ((Database.IDatabaseRequest)this).Add(
                table, Utility.Base64Encode(dataRecord.Serializer.Serialize()), timeout);
        }

        DatabaseContext Database.IDatabaseRequest.DeleteByPosition(TablesReadWrite table, int position, int timeout)
        {
            RendatroFrame frame = BuildRequestDB(OperationDB.cmdDeleteByPosition, (byte)table, position.ToString());

            DatabaseContext context = new DatabaseContext(frame);
            this.SendAndWait(context, timeout);

            return context;
        }

        DatabaseContext Database.IDatabaseRequest.DeleteByID(TablesReadWrite table, int id, int timeout)
        {
            RendatroFrame frame = BuildRequestDB(OperationDB.cmdDeleteByID, (byte)table, id.ToString());

            DatabaseContext context = new DatabaseContext(frame);
            this.SendAndWait(context, timeout);

            return context;
        }

        DatabaseContext Database.IDatabaseRequest.ReadByPosition(TablesForRead table, int position, int timeout)
        {
            RendatroFrame frame = BuildRequestDB(OperationDB.cmdReadByPosition, (byte)table, position.ToString());

            DatabaseContext context = new DatabaseContext(frame);
            this.SendAndWait(context, timeout);

            return context;
        }

        DatabaseContext Database.IDatabaseRequest.ReadByID(TablesForRead table, int id, int timeout)
        {
            RendatroFrame frame = BuildRequestDB(OperationDB.cmdReadByID, (byte)table, id.ToString());

            DatabaseContext context = new DatabaseContext(frame);
            this.SendAndWait(context, timeout);

            return context;
        }

        DatabaseContext Database.IDatabaseRequest.Replace(TablesReadWrite table, string recordBase64, int timeout)
        {
            RendatroFrame frame = BuildRequestDB(OperationDB.cmdReplace, (byte)table, recordBase64);

            DatabaseContext context = new DatabaseContext(frame);
            this.SendAndWait(context, timeout);

            return context;
        }

        DatabaseContext Database.IDatabaseRequest.Replace(TablesReadWrite table, Streaming.SequentialSerializer dataRecord, int timeout)
        {
            return ((Database.IDatabaseRequest)this).Replace(
                table, Utility.Base64Encode(dataRecord.Serializer.Serialize()), timeout);
        }

        DatabaseContext Database.IDatabaseRequest.Count(TablesForRead table, int timeout)
        {
            RendatroFrame frame = BuildRequestDB(OperationDB.cmdCount, (byte)table, null);

            DatabaseContext context = new DatabaseContext(frame);
            this.SendAndWait(context, timeout);

            return context;
        }

        DatabaseContext Database.IDatabaseRequest.Erase(TablesReadWrite table, int timeout)
        {
            RendatroFrame frame = BuildRequestDB(OperationDB.cmdErase, (byte)table, null);

            DatabaseContext context = new DatabaseContext(frame);
            this.SendAndWait(context, timeout);

            return context;
        }

        DatabaseContext Database.IDatabaseRequest.Update(TablesReadWrite table, int timeout)
        {
            RendatroFrame frame = BuildRequestDB(OperationDB.cmdUpdate, (byte)table, null);

            DatabaseContext context = new DatabaseContext(frame);
            this.SendAndWait(context, timeout);

            return context;
        }

        #endregion

        #region Synch

        public Synchronizer.ISynchRequest RequestSynch
        {
            get { return this; }
        }

        /// <summary>
        /// Lays out [group, command, params...]; SetOrder with id 7 gives group, command, "7".
        /// Unlike BuildRequestDB, empty parameters are kept as fields.
        /// </summary>
        Streaming.RendatroFrame BuildRequestSynch(SynchCommand cmd, params string[] param)
        {
            int length = 0;
            if (param != null && param.Length > 0)
                length = param.Length;

            length += 2;

            string[] data = new string[length];
            data[0] = ((byte)CommandGroup.CmdSynch).ToString();
            data[1] = ((byte)cmd).ToString();

            if (param != null && param.Length > 0)
            {
                for (int i = 0; i < param.Length; i++)
                    data[i + 2] = param[i];
            }

            RendatroFrame frame = new RendatroFrame(
                FrameDirection.Request, // Source
                this.ScaleAddress,      // Address
                data
                );

            return frame;
        }

        SynchContext ISynchRequest.GetScaleInfo(int timeout)
        {
            RendatroFrame frame = BuildRequestSynch(SynchCommand.GetScaleInfo);

            SynchContext context = new SynchContext(frame);
            this.SendAndWait(context, timeout);

            return context;
        }

        SynchContext ISynchRequest.GetStatus(int timeout)
        {
            RendatroFrame frame = BuildRequestSynch(SynchCommand.GetStatus);

            SynchContext context = new SynchContext(frame);
            this.SendAndWait(context, timeout);

            return context;
        }

        SynchContext ISynchRequest.SetTime(DateTime value, int timeout)
        {
            // The time goes out as its tick count in decimal, without DateTimeKind.
            RendatroFrame frame = BuildRequestSynch(SynchCommand.SetTime, value.Ticks.ToString());

            SynchContext context = new SynchContext(frame);
            this.SendAndWait(context, timeout);

            return context;
        }

        SynchContext ISynchRequest.SetOrder(uint id, int timeout)
        {
            RendatroFrame frame = BuildRequestSynch(SynchCommand.SetOrder, id.ToString());

            SynchContext context = new SynchContext(frame);
            this.SendAndWait(context, timeout);

            return context;
        }

        SynchContext ISynchRequest.SendMessage(string text, uint millisecondsShow, int timeout)
        {
            // A null text is sent as an empty field, so the frame keeps its position for
            // millisecondsShow.
            if (text == null)
                text = string.Empty;

            RendatroFrame frame = BuildRequestSynch(SynchCommand.SendMessage, text, millisecondsShow.ToString());

            SynchContext context = new SynchContext(frame);
            this.SendAndWait(context, timeout);

            return context;
        }

        SynchContext ISynchRequest.SetGoods(uint id, double thresholdMin, double thresholdMax, int timeout)
        {
            // Thresholds are formatted in the current culture and then given the invariant decimal
            // point; in a culture using a comma, 1.5 is first written "1,5" and sent as "1.5".
            string sMin = thresholdMin.ToString().Replace(
                CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);

            string sMax = thresholdMax.ToString().Replace(
                CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);

            RendatroFrame frame = BuildRequestSynch(SynchCommand.SetGoods, id.ToString(), sMin, sMax);

            SynchContext context = new SynchContext(frame);
            this.SendAndWait(context, timeout);

            return context;
        }

        #endregion
    }
}
