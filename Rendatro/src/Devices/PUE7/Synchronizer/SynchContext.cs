/*
 * Turns a received frame into a SynchResponse stored on the context and reports its state, calling
 * wait.Set whether parsing succeeds or not.
 */
using System;
using System.Web;

using Rendatro.Communication;
using Rendatro.Streaming;

namespace Rendatro.Devices.PUE7.Synchronizer
{
    public class SynchContext : Streaming.Context<SynchResponse>
    {
        public SynchContext(RendatroFrame request) : base(request) { }

        internal override sealed bool SetResponse(RendatroFrame baseFrame)
        {
            try
            {
                // Cleared first so a frame that fails to parse leaves no earlier response behind,
                // and ResponseState then reports EX_NULL.
                response = null;
                SynchResponse newResponse = new SynchResponse(baseFrame);
                this.response = newResponse;
                state = ContextState.RespondExist;
                ResponseTime = DateTime.Now;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Runs on success and on failure, so a caller waiting on wait is not left blocked
                // by a bad frame.
                wait.Set();
            }
        }

        public SynchResponseState ResponseState
        {
            get
            {
                if (this.response == null) return SynchResponseState.EX_NULL;
                return Response.State;
            }
        }
    }
}
