/*
 * Holds the frame a response wraps; subclasses read their fields from Base.
 */
namespace Rendatro.Streaming
{
    public abstract class ResponseBase
    {
        private RendatroFrame frame;
        public RendatroFrame Base
        {
            get { return frame; }
            set { frame = value; }
        }

        protected ResponseBase() { }
    }
}
