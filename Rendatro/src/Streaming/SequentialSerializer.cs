using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Globalization;
using System.ComponentModel;

namespace Rendatro.Streaming
{
	/// <summary>
	/// Represents base class for all object that require to be serialized in the sequential manner.
	/// </summary>
	public abstract class SequentialSerializer : ISequentialSerializer
	{
		/// <summary>
		/// Gets text encoding that is used.
		/// </summary>
		protected readonly static Encoding TextEncoding = Encoding.UTF8;
		/// <summary>
		/// Gets invariant culture info that is used.
		/// </summary>
		protected readonly static CultureInfo invariant = CultureInfo.InvariantCulture;

		/// <summary>
		/// Serializes members
		/// </summary>
		protected abstract void DoSerialize(BinaryWriter writer);
		/// <summary>
		/// Deserializes members
		/// </summary>
		protected abstract bool DoDeserialize(BinaryReader reader);
		/// <summary>
		/// Gets members
		/// </summary>
		protected abstract void DoGetValues(SequentialStringList writer);
		/// <summary>
		/// Sets the member
		/// </summary>
		protected abstract void DoSetValues(SequentialStringList reader);

		/// <summary>
		/// Creates an instance of the class from input data.
		/// </summary>
		/// <typeparam name="T">Class type</typeparam>
		/// <param name="input">Serialized data</param>
		/// <returns>An instance.</returns>
		public static T Create<T>(byte[] input) where T : SequentialSerializer
		{
			if (input == null)			
				throw new ArgumentNullException("input");

			// T needs a public parameterless constructor.
			T sd = Activator.CreateInstance<T>();
			if (!sd.Serializer.Deserialize(input))
				throw new InvalidDataException("Input can't be deserialized");
			return sd;
		}

		/// <summary>
		/// Gets instance of this serializer
		/// </summary>
		[Browsable(false)]
		public ISequentialSerializer Serializer { get { return this; } }

		string[] ISequentialSerializer.GetValues()
		{
			SequentialStringList list = new SequentialStringList();

			DoGetValues(list);

			return list.ToArray();
		}
		bool ISequentialSerializer.SetValues(string[] values)
		{
			SequentialStringList list = new SequentialStringList(values);

			DoSetValues(list);

			// This always returns true. Exceptions from DoSetValues propagate to the caller.
			return true;
		}
		bool ISequentialSerializer.Deserialize(byte[] input)
		{
			if (input == null)
				throw new ArgumentNullException("input");

			MemoryStream ms = new MemoryStream(input);
			BinaryReader reader = new BinaryReader(ms, TextEncoding);

			try
			{
				return DoDeserialize(reader);
			}
			catch (EndOfStreamException)
			{
				// Try to read a series of bytes that are not avilable!
				// We may return that deserialize was successful
				return true;
			}
			catch (Exception)
			{
				// Any other failure is reported as false. Create turns that into
				// InvalidDataException.
				return false;
			}
			finally
			{
				// Closing the reader also closes the stream, so the second Close is harmless.
				reader.Close();
				ms.Close();
			}
		}
		byte[] ISequentialSerializer.Serialize()
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms, TextEncoding);

			try
			{
				DoSerialize(writer);
				// When nothing was written, the result is an empty array, never null.
				if (ms.Length < 1L)
					return new byte[0];
				return ms.ToArray();
			}
			finally
			{
				writer.Close();
				ms.Close();
			}
		}

		/// <summary>
		/// These overloads let a nested object read or write on the caller's reader or writer
		/// without a stream of its own.
		/// </summary>
		internal void Serialize(BinaryWriter writer)
		{
			DoSerialize(writer);
		}
		internal bool Deserialize(BinaryReader reader)
		{
			return DoDeserialize(reader);
		}
		internal void GetValues(SequentialStringList writer)
		{
			DoGetValues(writer);
		}
		internal void SetValues(SequentialStringList reader)
		{
			DoSetValues(reader);
		}

		#region - Helpers -
		/// <summary>
		/// Ensures that string is not empty, not null and is ready to be used by serializer.
		/// </summary>
		protected static string SerializedString(string value)
		{
			// BinaryWriter.Write(string) throws on null, so null becomes an empty string.
			if (string.IsNullOrEmpty(value))
				value = string.Empty;

			return value;
		}
		/// <summary>
		/// Ensures that date/time member can be used by serializer.
		/// </summary>
		protected static long SerializedDateTime(DateTime value)
		{
			// Ticks keep full precision but drop DateTimeKind.
			return value.Ticks;
		}
		#endregion
	}
}
