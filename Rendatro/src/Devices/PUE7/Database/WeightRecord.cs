/*
 * Converts one weighing result into a fixed binary layout or an ordered list of strings, and
 * rebuilds it from either one. The measurement, tare, platform and reference ids come first, then
 * a tail of fields from timeStart to environmentAlerts. The readers treat that tail as optional:
 * if it is missing or fails, the record keeps whatever values those fields already held. The
 * binary form stores the platform number zero-based, while the properties and the string form keep
 * it as set. Create builds a record straight from bytes through the inherited Serializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rendatro.Streaming;
using Rendatro.Communication.Localization;

namespace Rendatro.Devices.PUE7.Database
{
	#region Klasa WeightRecord dla funk PT
	/// <summary>
	/// DefaultProperty and ReadOnly(true) are System.ComponentModel hints. A property grid selects
	/// NettoAct_Value first and shows every property as read-only, although code can still assign
	/// them.
	/// </summary>
	[System.ComponentModel.DefaultProperty("NettoAct_Value"), System.ComponentModel.ReadOnly(true)]
	public class WeightRecord : SequentialSerializer
	{
		private uint _ID;
		private DateTime _DateTime;
		private double _NettoAct_Value;
		private Unit _NettoAct_Unit;
		private byte _NettoAct_Precision;
		private double _NettoCal_Value;
		private Unit _NettoCal_Unit;
		private byte _NettoCal_Precision;
		private double _Tare;
		private byte _PlatformNo;
		private ELandrynki _landrynki;
		private uint _idOper;
		private uint _idTowar;
		private uint _idKontrola;
		private uint _idKontrah;
		private uint _idOpak;
		private uint _idMagazSource;
		private uint _idMagazDest;
		private uint _idSredniaTara;
		private string _NrSerii;
		private uint _idZlecenia;

		/// <summary>
		/// These fields make up the optional tail that both readers fill inside try blocks. On a
		/// fresh record that stops early, they stay at their default values.
		/// </summary>
		private DateTime _timeStart;
		private uint _idSamochod;
		private ELoad _loading;
		private EDirection _direction;
		private double _MasaZadana;
		private uint _idRaportuRecept;
		private uint _idKontrolaKomp;
		private uint _idKontrolaTabl;
		private EnvAlerts _environmentAlerts;



		/// <summary>
		/// Returns a filled record or throws InvalidDataException when the base Serializer's
		/// Deserialize reports false. DoDeserialize itself always returns true.
		/// </summary>
		public static WeightRecord Create(byte[] input)
		{
			WeightRecord record = new WeightRecord();
			if (!record.Serializer.Deserialize(input))
				throw new InvalidDataException("Input can't be deserialized");
			return record;
		}

		/// <summary>
		/// The Sequential indexes run from 0 to 29 in the same order that GetValues writes and
		/// DoSetValues reads. A new property needs its index and its position in both lists to
		/// match.
		/// </summary>
		[Sequential(0), DisplayNameEx("ID")]
		public uint ID
		{
			get { return _ID; }
			set { _ID = value; }
		}

		[Sequential(1), DisplayNameEx("DateTime")]
		public DateTime DateTime
		{
			get { return _DateTime; }
			set { _DateTime = value; }
		}

		[Sequential(2), DisplayNameEx("NettoAct_Value")]
		public double NettoAct_Value
		{
			get { return _NettoAct_Value; }
			set { _NettoAct_Value = value; }
		}

		[Sequential(3), DisplayNameEx("NettoAct_Unit")]
		public Unit NettoAct_Unit
		{
			get { return _NettoAct_Unit; }
			set { _NettoAct_Unit = value; }
		}

		[Sequential(4), DisplayNameEx("NettoAct_Precision")]
		public byte NettoAct_Precision
		{
			get { return _NettoAct_Precision; }
			set { _NettoAct_Precision = value; }
		}

		[Sequential(5), DisplayNameEx("NettoCal_Value")]
		public double NettoCal_Value
		{
			get { return _NettoCal_Value; }
			set { _NettoCal_Value = value; }
		}

		[Sequential(6), DisplayNameEx("NettoCal_Unit")]
		public Unit NettoCal_Unit
		{
			get { return _NettoCal_Unit; }
			set { _NettoCal_Unit = value; }
		}

		[Sequential(7), DisplayNameEx("NettoCal_Precision")]
		public byte NettoCal_Precision
		{
			get { return _NettoCal_Precision; }
			set { _NettoCal_Precision = value; }
		}

		[Sequential(8), DisplayNameEx("Tare")]
		public double Tare
		{
			get { return _Tare; }
			set { _Tare = value; }
		}

		[Sequential(9), DisplayNameEx("PlatformNo")]
		public byte PlatformNo
		{
			get { return _PlatformNo; }
			set { _PlatformNo = value; }
		}

		[Sequential(10), DisplayNameEx("landrynki")]
		public ELandrynki landrynki
		{
			get { return _landrynki; }
			set { _landrynki = value; }
		}

		[Sequential(11), DisplayNameEx("idOper")]
		public uint idOper
		{
			get { return _idOper; }
			set { _idOper = value; }
		}

		[Sequential(12), DisplayNameEx("idTowar")]
		public uint idTowar
		{
			get { return _idTowar; }
			set { _idTowar = value; }
		}

		[Sequential(13), DisplayNameEx("idKontrola")]
		public uint idKontrola
		{
			get { return _idKontrola; }
			set { _idKontrola = value; }
		}

		[Sequential(14), DisplayNameEx("idKontrah")]
		public uint idKontrah
		{
			get { return _idKontrah; }
			set { _idKontrah = value; }
		}

		[Sequential(15), DisplayNameEx("idOpak")]
		public uint idOpak
		{
			get { return _idOpak; }
			set { _idOpak = value; }
		}

		[Sequential(16), DisplayNameEx("idMagazSource")]
		public uint idMagazSource
		{
			get { return _idMagazSource; }
			set { _idMagazSource = value; }
		}

		[Sequential(17), DisplayNameEx("idMagazDest")]
		public uint idMagazDest
		{
			get { return _idMagazDest; }
			set { _idMagazDest = value; }
		}

		[Sequential(18), DisplayNameEx("idSredniaTara")]
		public uint idSredniaTara
		{
			get { return _idSredniaTara; }
			set { _idSredniaTara = value; }
		}

		[Sequential(19), DisplayNameEx("NrSerii")]
		public string NrSerii
		{
			get { return _NrSerii; }
			set { _NrSerii = value; }
		}

		[Sequential(20), DisplayNameEx("idZlecenia")]
		public uint idZlecenia
		{
			get { return _idZlecenia; }
			set { _idZlecenia = value; }
		}

		[Sequential(21), DisplayNameEx("timeStart.sam")]
		public DateTime timeStart
		{
			get { return _timeStart; }
			set { _timeStart = value; }
		}

		[Sequential(22), DisplayNameEx("idSamochod")]
		public uint idSamochod
		{
			get { return _idSamochod; }
			set { _idSamochod = value; }
		}

		[Sequential(23), DisplayNameEx("loading")]
		public ELoad loading
		{
			get { return _loading; }
			set { _loading = value; }
		}

		[Sequential(24), DisplayNameEx("direction")]
		public EDirection direction
		{
			get { return _direction; }
			set { _direction = value; }
		}

		[Sequential(25), DisplayNameEx("MasaZadana")]
		public double MasaZadana
		{
			get { return _MasaZadana; }
			set { _MasaZadana = value; }
		}

		[Sequential(26), DisplayNameEx("idRaportuRecept")]
		public uint idRaportuRecept
		{
			get { return _idRaportuRecept; }
			set { _idRaportuRecept = value; }
		}

		[Sequential(27), DisplayNameEx("idKontrolaKomp")]
		public uint idKontrolaKomp
		{
			get { return _idKontrolaKomp; }
			set { _idKontrolaKomp = value; }
		}

		[Sequential(28), DisplayNameEx("idKontrolaTabl")]
		public uint idKontrolaTabl
		{
			get { return _idKontrolaTabl; }
			set { _idKontrolaTabl = value; }
		}

		[Sequential(29), DisplayNameEx("environmentAlerts")]
		public EnvAlerts environmentAlerts
		{
			get { return _environmentAlerts; }
			set { _environmentAlerts = value; }
		}



		/// <summary>
		/// Fixed layout: uint ids take four bytes, doubles eight, and every enum one byte except
		/// environmentAlerts, which takes four. DoDeserialize must read the fields in exactly this
		/// sequence.
		/// </summary>
		protected override void DoSerialize(BinaryWriter writer)
		{
			writer.Write(ID);
			// The reader takes this back as an Int64 for DateTime.FromBinary, so
			// SerializedDateTime must yield that eight-byte form.
			writer.Write(SerializedDateTime(DateTime));
			writer.Write(NettoAct_Value);
			writer.Write((byte)NettoAct_Unit);
			writer.Write(NettoAct_Precision);
			writer.Write(NettoCal_Value);
			writer.Write((byte)NettoCal_Unit);
			writer.Write(NettoCal_Precision);
			writer.Write(Tare);
			// Stores the platform number zero-based: PlatformNo 1 is written as 0 and 3 as 2. In
			// the default unchecked context, PlatformNo 0 becomes 255, and the reader's +1 turns
			// 255 back into 0.
			writer.Write((byte)(PlatformNo - 1));
			writer.Write((byte)landrynki);
			writer.Write(idOper);
			writer.Write(idTowar);
			writer.Write(idKontrola);
			writer.Write(idKontrah);
			writer.Write(idOpak);
			writer.Write(idMagazSource);
			writer.Write(idMagazDest);
			writer.Write(idSredniaTara);
			writer.Write(SerializedString(NrSerii));
			writer.Write(idZlecenia);
			// Everything from here on forms the tail that both readers treat as optional.
			writer.Write(SerializedDateTime(timeStart));
			writer.Write(idSamochod);
			writer.Write((byte)loading);
			writer.Write((byte)direction);
			writer.Write(MasaZadana);
			writer.Write(idRaportuRecept);
			writer.Write(idKontrolaKomp);
			writer.Write(idKontrolaTabl);
			writer.Write((uint)environmentAlerts);
		}

		/// <summary>
		/// Reads the fields in the same sequence DoSerialize writes them. Enum casts accept any
		/// byte or uint without checking that a named member exists, and the method reports success
		/// even when the tail is incomplete.
		/// </summary>
		protected override bool DoDeserialize(BinaryReader reader)
		{
			ID = reader.ReadUInt32();
			DateTime = DateTime.FromBinary(reader.ReadInt64());
			NettoAct_Value = reader.ReadDouble();
			NettoAct_Unit = (Unit)reader.ReadByte();
			NettoAct_Precision = reader.ReadByte();
			NettoCal_Value = reader.ReadDouble();
			NettoCal_Unit = (Unit)reader.ReadByte();
			NettoCal_Precision = reader.ReadByte();
			Tare = reader.ReadDouble();
			// Undoes the writer's shift, so a stored 0 becomes PlatformNo 1.
			PlatformNo = (byte)(reader.ReadByte() + 1);
			landrynki = (ELandrynki)reader.ReadByte();
			idOper = reader.ReadUInt32();
			idTowar = reader.ReadUInt32();
			idKontrola = reader.ReadUInt32();
			idKontrah = reader.ReadUInt32();
			idOpak = reader.ReadUInt32();
			idMagazSource = reader.ReadUInt32();
			idMagazDest = reader.ReadUInt32();
			idSredniaTara = reader.ReadUInt32();
			NrSerii = reader.ReadString();
			idZlecenia = reader.ReadUInt32();

			// Any exception in this block is swallowed, for example end of stream after
			// idZlecenia. Fields read before the failure keep their new values, later ones keep
			// their previous values, and the record is still returned as valid.
			try
			{
				timeStart = DateTime.FromBinary(reader.ReadInt64());
				idSamochod = reader.ReadUInt32();
				loading = (ELoad)reader.ReadByte();
				direction = (EDirection)reader.ReadByte();
				MasaZadana = reader.ReadDouble();
				idRaportuRecept = reader.ReadUInt32();
				idKontrolaKomp = reader.ReadUInt32();
				idKontrolaTabl = reader.ReadUInt32();
				environmentAlerts = (EnvAlerts)reader.ReadUInt32();
			}
			catch { }

			return true;
		}

		protected override void DoGetValues(SequentialStringList writer)
		{
			writer.AddRange(GetValues());
		}

		/// <summary>
		/// The string form keeps PlatformNo exactly as set, without the binary shift, and writes
		/// enums as their numbers. Dates use the invariant culture's general pattern, which holds
		/// only whole seconds and no DateTimeKind. Some entries in the tail call ToString without a
		/// culture.
		/// </summary>
		private string[] GetValues()
		{
			return new string[]
				{
					ID.ToString(invariant.NumberFormat),
					DateTime.ToString(invariant),
					NettoAct_Value.ToString(invariant.NumberFormat),
					((byte)NettoAct_Unit).ToString(invariant.NumberFormat),
					NettoAct_Precision.ToString(invariant.NumberFormat),
					NettoCal_Value.ToString(invariant.NumberFormat),
					((byte)NettoCal_Unit).ToString(invariant.NumberFormat),
					NettoCal_Precision.ToString(invariant.NumberFormat),
					Tare.ToString(invariant.NumberFormat),
					PlatformNo.ToString(invariant.NumberFormat),
					((byte)landrynki).ToString(invariant.NumberFormat),
					idOper.ToString(invariant.NumberFormat),
					idTowar.ToString(invariant.NumberFormat),
					idKontrola.ToString(invariant.NumberFormat),
					idKontrah.ToString(invariant.NumberFormat),
					idOpak.ToString(invariant.NumberFormat),
					idMagazSource.ToString(invariant.NumberFormat),
					idMagazDest.ToString(invariant.NumberFormat),
					idSredniaTara.ToString(invariant.NumberFormat),
					SerializedString(NrSerii),
					idZlecenia.ToString(invariant.NumberFormat),
					timeStart.ToString(invariant),
					idSamochod.ToString(),
					((byte)loading).ToString(),
					((byte)direction).ToString(invariant),
					MasaZadana.ToString(invariant),
					idRaportuRecept.ToString(),
					idKontrolaKomp.ToString(),
					idKontrolaTabl.ToString(),
					((UInt32)environmentAlerts).ToString()
				};
		}

		/// <summary>
		/// Parses strings in GetValues order. A bad value among the first twenty-one throws and
		/// leaves the earlier fields already assigned.
		/// </summary>
		protected override void DoSetValues(SequentialStringList reader)
		{
			ID = uint.Parse(reader.GetNext());
			DateTime = DateTime.Parse(reader.GetNext(), invariant);
			NettoAct_Value = double.Parse(reader.GetNext(), invariant.NumberFormat);
			NettoAct_Unit = (Unit)Enum.Parse(typeof(Unit), reader.GetNext(), true);
			// The NumberStyles overload uses the current culture and allows surrounding
			// whitespace, signs and group separators. A value outside 0–255 throws
			// OverflowException.
			NettoAct_Precision = byte.Parse(reader.GetNext(), System.Globalization.NumberStyles.Any);
			NettoCal_Value = double.Parse(reader.GetNext(), invariant.NumberFormat);
			NettoCal_Unit = (Unit)Enum.Parse(typeof(Unit), reader.GetNext(), true);
			NettoCal_Precision = byte.Parse(reader.GetNext(), System.Globalization.NumberStyles.Any);
			Tare = double.Parse(reader.GetNext(), invariant.NumberFormat);
            // Taken as written: a text value of 1 means platform 1, not the binary form's 0.
            PlatformNo = byte.Parse(reader.GetNext(), System.Globalization.NumberStyles.Any);
			landrynki = (ELandrynki)Enum.Parse(typeof(ELandrynki), reader.GetNext(), true);
			idOper = uint.Parse(reader.GetNext(), invariant);
			idTowar = uint.Parse(reader.GetNext(), invariant);
			idKontrola = uint.Parse(reader.GetNext(), invariant);
			idKontrah = uint.Parse(reader.GetNext(), invariant);
			idOpak = uint.Parse(reader.GetNext());
			idMagazSource = uint.Parse(reader.GetNext());
			idMagazDest = uint.Parse(reader.GetNext());
			idSredniaTara = uint.Parse(reader.GetNext());
			NrSerii = reader.GetNext();
			idZlecenia = uint.Parse(reader.GetNext());

			// As in the binary reader, a missing or malformed tail value is swallowed, and the
			// fields before it stay assigned.
			try
			{
				timeStart = DateTime.Parse(reader.GetNext(), invariant);
				idSamochod = uint.Parse(reader.GetNext());
				loading = (ELoad)Enum.Parse(typeof(ELoad), reader.GetNext(), true);
				direction = (EDirection)Enum.Parse(typeof(EDirection), reader.GetNext(), true);
				MasaZadana = double.Parse(reader.GetNext(), invariant.NumberFormat);
				idRaportuRecept = uint.Parse(reader.GetNext());
				idKontrolaKomp = uint.Parse(reader.GetNext());
				idKontrolaTabl = uint.Parse(reader.GetNext());
				// Enum.Parse accepts the numeric text GetValues writes here, as well as member
				// names without regard to case.
				environmentAlerts = (EnvAlerts)Enum.Parse(typeof(EnvAlerts), reader.GetNext(), true);
			}
			catch { }
		}
	}

	#endregion
}
