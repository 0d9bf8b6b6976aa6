/*
 * Turns an operator account into a fixed binary layout or an ordered list of strings, and back
 * again. The binary form uses name, code, password, id, a one-byte permission and cardId. The
 * string form puts id first, in the order set by the Sequential attributes. Each pair of methods
 * must read in exactly the order its partner writes. Create builds a record straight from bytes
 * through the inherited Serializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rendatro.Streaming;
using Rendatro.Communication.Localization;

namespace Rendatro.Devices.PUE7.Database
{
	#region Klasa OperatorRecord dla funk PT
	public class OperatorRecord : SequentialSerializer
	{
		private string _fullName;
		private string _code;
		private string _password;
		private uint _operatorId;
		private EPermission _permission;
		private ulong _cardId;

		/// <summary>
		/// Returns a filled record or throws InvalidDataException when the base Serializer's
		/// Deserialize reports false, so a caller never receives a half-checked record from this
		/// path.
		/// </summary>
		public static OperatorRecord Create(byte[] input)
		{
			OperatorRecord record = new OperatorRecord();
			if (!record.Serializer.Deserialize(input))
				throw new InvalidDataException("Input can't be deserialized");
			return record;
		}

		[Sequential(1), DisplayNameEx("name")]
		public string name
		{
			get { return _fullName; }
			set { _fullName = value; }
		}

		[Sequential(2), DisplayNameEx("code")]
		public string code
		{
			get { return _code; }
			set { _code = value; }
		}

		[Sequential(3), DisplayNameEx("password")]
		public string password
		{
			get { return _password; }
			set { _password = value; }
		}

		[Sequential(0), DisplayNameEx("id")]
		public uint id
		{
			get { return _operatorId; }
			set { _operatorId = value; }
		}

		[Sequential(4), DisplayNameEx("permission")]
		public EPermission permission
		{
			get { return _permission; }
			set { _permission = value; }
		}

		[Sequential(5), DisplayNameEx("cardId")]
		public ulong cardId
		{
			get { return _cardId; }
			set { _cardId = value; }
		}

		/// <summary>
		/// Binary order here is name, code, password, id, permission, cardId, not the Sequential
		/// order with id first. DoDeserialize must read the fields in this same sequence, or every
		/// later field shifts.
		/// </summary>
		protected override void DoSerialize(BinaryWriter writer)
		{
			writer.Write(SerializedString(name));
			writer.Write(SerializedString(code));
			writer.Write(SerializedString(password));
			writer.Write(id);
			writer.Write((byte)permission);
			writer.Write(cardId);
		}

		protected override bool DoDeserialize(BinaryReader reader)
		{
			name = reader.ReadString();
			code = reader.ReadString();
			password = reader.ReadString();
			id = reader.ReadUInt32();
			// An enum cast does not validate, so any byte value is accepted, even one with no
			// named EPermission member.
			permission = (EPermission)reader.ReadByte();
			cardId = reader.ReadUInt64();

			return true;
		}

		protected override void DoGetValues(SequentialStringList writer)
		{
			writer.AddRange(GetValues());
		}

		private string[] GetValues()
		{
			return new string[]
				{
                    id.ToString(invariant),
					SerializedString(name),
					SerializedString(code),
					SerializedString(password),
					((byte)permission).ToString(invariant),
					cardId.ToString(invariant)
				};
		}

		/// <summary>
		/// Expects the six strings in GetValues order. Enum.Parse with ignoreCase accepts the
		/// numeric text that GetValues emits as well as member names. A malformed number throws
		/// from Parse and leaves the earlier fields already assigned.
		/// </summary>
		protected override void DoSetValues(SequentialStringList reader)
		{
			id = uint.Parse(reader.GetNext());
			name = SerializedString(reader.GetNext());
			code = SerializedString(reader.GetNext());
			password = SerializedString(reader.GetNext());
			permission = (EPermission)Enum.Parse(typeof(EPermission), reader.GetNext(), true);
			cardId = ulong.Parse(reader.GetNext());
		}
	}
	#endregion
}
