/*
 * Wraps a response frame and reads its group, command, parameter and state on demand from the
 * frame's text fields and response value.
 */
using System;

using Rendatro.Communication;
using Rendatro.Streaming;

namespace Rendatro.Devices.PUE7.Synchronizer
{
    public class SynchResponse : ResponseBase
    {
        public SynchResponse() : base() { }
        
        public SynchResponse(RendatroFrame response) : base()
        {
            if (response == null) throw new ArgumentNullException("response");
            // Frames whose AsResponse is null are rejected, so State can later read
            // AsResponse.Value.
            if (response.AsResponse == null) throw new FrameException(FrameError.Direction, "require response frame");
            this.Base = response;
        }

        public CommandGroup GroupCommand 
        { 
            get 
            { 
                // int.Parse throws on a non-numeric field, and the number is cast to the enum
                // without a range check.
                return (CommandGroup)int.Parse(Base.Fields[0]); 
            } 
        }
        public SynchCommand Command 
        { 
            get 
            {
                return (SynchCommand)int.Parse(Base.Fields[1]); 
            } 
        }
        public string Param
        {
            get 
            {
                // Param is returned only with four or more fields; a three-field frame such as
                // {"1","2","x"} yields null.
                if (this.Base.Fields.Length <= 3) return null;
                return this.Base.Fields[2]; 
            }
        }

        public SynchResponseState State 
        { 
            get 
            {
                return (SynchResponseState)Base.AsResponse.Value; 
            } 
        }

        public override string ToString()
        {
            return string.Format("SynchResponse {0}; {1}", this.Command, this.State);
        }
    }
}
