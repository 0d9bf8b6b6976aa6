/*
 * Tracks one request/reply exchange: the request frame, a state, timestamps and an event that the
 * sending thread blocks on. The receiving side completes it through SetResponse or SetReturn, and
 * both set the event. WaitForResponse waits up to Timeout and records RespondTimeout if nothing
 * was signalled. Context<TResponse> adds the typed reply.
 */
using System;
using System.Threading;

namespace Rendatro.Streaming
{
    public abstract class ContextBase
    {
        protected ContextState state = ContextState.Unknown;

        /// <summary>
        /// Value in milliseconds, used by WaitForResponse; SendAndWait overwrites it with each
        /// request's timeout.
        /// </summary>
        protected int timeout = 500;
        /// <summary>
        /// Manual-reset, so once set it stays set: a reply or SetReturn that arrives before
        /// WaitForResponse starts still ends the wait immediately.
        /// </summary>
        protected ManualResetEvent wait = new ManualResetEvent(false);

        public readonly RendatroFrame Request;

        public ContextBase(RendatroFrame request)
        {
            this.Request = request;
        }

        internal void SetReturn(ContextState state)
        {
            this.state = state;
            this.wait.Set();
        }

        public int Timeout
        {
            get { return this.timeout; }
            set { this.timeout = value; }
        }

        public DateTime RequestTime { get; set; }

        public DateTime ResponseTime { get; protected set; }

        public bool WaitForResponse()
        {
            this.RequestTime = DateTime.Now;

            bool result = this.wait.WaitOne(this.timeout, false);
            if (!result)
            {
                this.state = ContextState.RespondTimeout;
                this.ResponseTime = DateTime.Now;
            }

            return result;
        }

        internal abstract bool SetResponse(RendatroFrame baseFrame);

        public ContextState ContextState { get { return state; } }

        /// <summary>
        /// Time between the two stamps; a request stamped at 10.000 s and answered at 10.120 s
        /// gives 120 ms.
        /// </summary>
        public TimeSpan TimeoutResult
        {
            get
            {
                var timeRequest = this.RequestTime;
                var timeResponse = this.ResponseTime;
                return TimeSpan.FromTicks(timeResponse.Ticks - timeRequest.Ticks);
            }
        }

    }

    public class Context<TResponse> : ContextBase
        where TResponse : ResponseBase
    {
        protected TResponse response;

        public Context(RendatroFrame request) :
            base(request) { }

        internal override bool SetResponse(RendatroFrame baseFrame)
        {
            try
            {
                this.response = null;

                // TResponse needs a public parameterless constructor; if creation fails,
                // SetResponse returns false and still releases the waiter.
                TResponse frame = Activator.CreateInstance<TResponse>();
                frame.Base = baseFrame;

                this.response = frame;
                this.state = ContextState.RespondExist;

                this.ResponseTime = DateTime.Now;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                this.wait.Set();
            }
        }

        public bool IsResponseOK()
        {
            // Without a stored reply (timeout, send failure, or no call yet) the answer is false.
            if (this.response == null)
                return false;

            return this.response.Base.AsResponse.IsOK;
        }

        public TResponse Response { get { return response; } }

    }
}
