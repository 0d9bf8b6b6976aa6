/*
 * Specialises the generic streaming context for database replies. When a matching frame arrives,
 * SetResponse wraps it in a DatabaseResponse, marks the context as answered and stamps the
 * response time. ResponseState reads EX_NULL until a reply has been stored.
 */
using System;

namespace Rendatro.Devices.PUE7.Database
{
    public class DatabaseContext : Rendatro.Streaming.Context<DatabaseResponse>
    {
        public DatabaseContext(Rendatro.Streaming.RendatroFrame request) :
            base(request) { }

        internal sealed override bool SetResponse(Rendatro.Streaming.RendatroFrame baseFrame)
        {
            try
            {
                this.response = null;

                DatabaseResponse frame = new DatabaseResponse(baseFrame);

                this.response = frame;
                this.state = Rendatro.Streaming.ContextState.RespondExist;

                this.ResponseTime = DateTime.Now;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // This runs in finally so the thread blocked in WaitForResponse is released even
                // when building the response throws; the state is then left as it was.
                this.wait.Set();
            }
        }

        public DatabaseResponseState ResponseState
        {
            get
            {
                if (this.response == null)
                    return DatabaseResponseState.EX_NULL;
                return this.Response.State;
            }
        }

    }
}
