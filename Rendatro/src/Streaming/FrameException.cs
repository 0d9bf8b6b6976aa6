using System;

namespace Rendatro.Streaming
{
	/// <summary>
	/// Represents an exception related with the frame protocol.
	/// </summary>
	public class FrameException : ArgumentException
	{
		#region - Properties -
		/// <summary>
		/// Gets error that occured.
		/// </summary>
		public FrameError Error { get { return error; } }

		/// <summary>
		/// Every constructor overwrites this, so the initializer value is never seen by callers.
		/// </summary>
		private FrameError error = FrameError.ArgumentIsNull;
		#endregion
		/// <summary>
		/// Initializes a new instance of the FrameException class.
		/// </summary>
		public FrameException(FrameError error)
		{
			this.error = error;
		}
		/// <summary>
		/// Initializes a new instance of the FrameException class.
		/// </summary>
		public FrameException(FrameError error, string message) : base(message)
		{
			this.error = error;
		}
		/// <summary>
		/// Initializes a new instance of the FrameException class.
		/// </summary>
		public FrameException(FrameError error, string message, string paramName) : base(message, paramName)
		{
			this.error = error;
		}
		/// <summary>
		/// Initializes a new instance of the FrameException class.
		/// </summary>
		public FrameException(FrameError error, string message, string paramName, Exception innerException) : base(message, paramName, innerException)
		{
			this.error = error;
		}
	}
}
