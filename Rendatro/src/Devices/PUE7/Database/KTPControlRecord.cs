/*
 * Holds one record of 23 fields, including one length-prefixed string and three enums, and
 * converts it both ways between a binary layout and a list of strings through overrides of the
 * SequentialSerializer base. Create fills a new instance from bytes through the inherited
 * Serializer and throws InvalidDataException if that reports failure. DoSerialize, DoDeserialize,
 * GetValues and DoSetValues all visit the fields in the order of the Sequential indices 0 to 22,
 * so the four must change together. TypKontroliText adds a read-only name for typKontroli that is
 * part of neither form.
 */
using Rendatro.Communication.Localization;
using Rendatro.Streaming;
using System;
using System.ComponentModel;
using System.IO;

namespace Rendatro.Devices.PUE7.Database
{
    /// <summary>
    /// ReadOnly(true) from System.ComponentModel makes designers such as a property grid show every
    /// property as read-only; code can still set them.
    /// </summary>
    [ReadOnly(true)]
    public class KTPControlRecord : SequentialSerializer
    {
        /// <summary>
        /// DoDeserialize never returns false, so truncated input shows up as EndOfStreamException
        /// from its reads rather than as the exception thrown here.
        /// </summary>
        public static KTPControlRecord Create(byte[] input)
        {
            KTPControlRecord result = new KTPControlRecord();
            if (!result.Serializer.Deserialize(input))
                throw new InvalidDataException("Input can't be deserialized");
            return result;
        }
        [Sequential(0)]
        [DisplayNameEx("id")]
        public UInt32 id { get; set; }
        [Sequential(1)]
        [DisplayNameEx("TimeStart")]
        public DateTime TimeStart { get; set; }
        [Sequential(2)]
        [DisplayNameEx("TimeStop")]
        public DateTime TimeStop { get; set; }
        [Sequential(3)]
        [DisplayNameEx("idOper")]
        public UInt32 idOper { get; set; }
        [Sequential(4)]
        [DisplayNameEx("idTowar")]
        public UInt32 idTowar { get; set; }
        [Sequential(5)]
        [DisplayNameEx("licznoscPartii")]
        public Int32 licznoscPartii { get; set; }
        [Sequential(6)]
        [DisplayNameEx("liczbaPomiarow")]
        public Int32 liczbaPomiarow { get; set; }
        [Sequential(7)]
        [DisplayNameEx("suma")]
        public Double suma { get; set; }
        [Sequential(8)]
        [DisplayNameEx("srednia")]
        public Double srednia { get; set; }
        [Sequential(9)]
        [DisplayNameEx("grSredniej")]
        public Double grSredniej { get; set; }
        [Sequential(10)]
        [DisplayNameEx("odchStand")]
        public Double odchStand { get; set; }
        [Sequential(11)]
        [DisplayNameEx("min")]
        public Double min { get; set; }
        [Sequential(12)]
        [DisplayNameEx("max")]
        public Double max { get; set; }
        [Sequential(13)]
        [DisplayNameEx("T1")]
        public Double T1 { get; set; }
        [Sequential(14)]
        [DisplayNameEx("liczbaT1")]
        public Int32 liczbaT1 { get; set; }
        [Sequential(15)]
        [DisplayNameEx("liczba2T1")]
        public Int32 liczba2T1 { get; set; }
        [Sequential(16)]
        [DisplayNameEx("liczbaDyskwalifikujacaT1")]
        public Int32 liczbaDyskwalifikujacaT1 { get; set; }
        [Sequential(17)]
        [DisplayNameEx("ilosc")]
        public Double ilosc { get; set; }
        [Sequential(18)]
        [DisplayNameEx("tare")]
        public Double tare { get; set; }
        [Sequential(19)]
        [DisplayNameEx("nr_partii")]
        public String nr_partii { get; set; }

        /// <summary>
        /// Browsable(false) hides the raw enum from property grids; TypKontroliText shows it
        /// instead under the same display name key.
        /// </summary>
        [Sequential(20)]
        [Browsable(false)]
        [DisplayNameEx("typKontroli")]
        public ETypKontroliKTP typKontroli { get; set; }
        [Sequential(21)]
        [DisplayNameEx("status")]
        public EStatusKontroliKTP status { get; set; }
        [Sequential(22)]
        [DisplayNameEx("unit")]
        public Unit unit { get; set; }

        /// <summary>
        /// Has no setter and no Sequential attribute, so it is derived from typKontroli on each
        /// read and is written by none of the conversion methods.
        /// </summary>
        [DisplayNameEx("typKontroli")]
        public String TypKontroliText
        {
            get
            {
                switch (typKontroli)
                {
                    case ETypKontroliKTP.NieniszczSredniaTara: return "NieniszczSredniaTara";
                    case ETypKontroliKTP.NieniszczPustePelne: return "NieniszczPustePelne";
                    case ETypKontroliKTP.NiszczPelnePuste: return "NiszczPelnePuste";
                    case ETypKontroliKTP.NiszczPustePelne: return "NiszczPustePelne";
                    // Any value outside the four listed members, including an undefined number
                    // read from a byte, gives an empty string rather than an error.
                    default: return "";
                }
            }
        }

        /// <summary>
        /// Both dates go through the base helper SerializedDateTime and the batch string through
        /// SerializedString; each of the three enums is narrowed to one byte.
        /// </summary>
        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(id);
            writer.Write(SerializedDateTime(TimeStart));
            writer.Write(SerializedDateTime(TimeStop));
            writer.Write(idOper);
            writer.Write(idTowar);
            writer.Write(licznoscPartii);
            writer.Write(liczbaPomiarow);
            writer.Write(suma);
            writer.Write(srednia);
            writer.Write(grSredniej);
            writer.Write(odchStand);
            writer.Write(min);
            writer.Write(max);
            writer.Write(T1);
            writer.Write(liczbaT1);
            writer.Write(liczba2T1);
            writer.Write(liczbaDyskwalifikujacaT1);
            writer.Write(ilosc);
            writer.Write(tare);
            writer.Write(SerializedString(nr_partii));
            writer.Write((byte)typKontroli);
            writer.Write((byte)status);
            writer.Write((byte)unit);
        }
        /// <summary>
        /// Reads 123 fixed bytes plus the string. That is 4 for each of id, idOper and idTowar, 4
        /// for each of the five Int32 counts, 8 for each date (an Int64 given to
        /// DateTime.FromBinary), 8 for each of the nine doubles and 1 for each enum.
        /// BinaryReader.ReadString expects a 7-bit encoded length prefix followed by UTF-8 bytes,
        /// so a batch number "A12" adds 4 bytes, for 127 in all.
        /// </summary>
        protected override bool DoDeserialize(BinaryReader reader)
        {
            id = reader.ReadUInt32();
            TimeStart = DateTime.FromBinary(reader.ReadInt64());
            TimeStop = DateTime.FromBinary(reader.ReadInt64());
            idOper = reader.ReadUInt32();
            idTowar = reader.ReadUInt32();
            licznoscPartii = reader.ReadInt32();
            liczbaPomiarow = reader.ReadInt32();
            suma = reader.ReadDouble();
            srednia = reader.ReadDouble();
            grSredniej = reader.ReadDouble();
            odchStand = reader.ReadDouble();
            min = reader.ReadDouble();
            max = reader.ReadDouble();
            T1 = reader.ReadDouble();
            liczbaT1 = reader.ReadInt32();
            liczba2T1 = reader.ReadInt32();
            liczbaDyskwalifikujacaT1 = reader.ReadInt32();
            ilosc = reader.ReadDouble();
            tare = reader.ReadDouble();
            // This read must stay between tare and typKontroli, because the string's length prefix
            // decides where the three enum bytes start.
            nr_partii = reader.ReadString();
            typKontroli = (ETypKontroliKTP)reader.ReadByte();
            status = (EStatusKontroliKTP)reader.ReadByte();
            unit = (Unit)reader.ReadByte();
            return true;
        }

        protected override void DoGetValues(SequentialStringList writer)
        {
            writer.AddRange(GetValues());
        }

        /// <summary>
        /// Numbers use the invariant culture, so decimal points are dots, matching the parse in
        /// DoSetValues. The three enums are written as numeric bytes such as "1", and nr_partii
        /// goes through SerializedString as on the binary path.
        /// </summary>
        private string[] GetValues()
        {
            return new String[]{
                id.ToString(invariant),
                TimeStart.ToString(invariant),
                TimeStop.ToString(invariant),
                idOper.ToString(invariant),
                idTowar.ToString(invariant),
                licznoscPartii.ToString(invariant),
                liczbaPomiarow.ToString(invariant),
                suma.ToString(invariant.NumberFormat),
                srednia.ToString(invariant.NumberFormat),
                grSredniej.ToString(invariant.NumberFormat),
                odchStand.ToString(invariant.NumberFormat),
                min.ToString(invariant.NumberFormat),
                max.ToString(invariant.NumberFormat),
                T1.ToString(invariant.NumberFormat),
                liczbaT1.ToString(invariant),
                liczba2T1.ToString(invariant),
                liczbaDyskwalifikujacaT1.ToString(invariant),
                ilosc.ToString(invariant.NumberFormat),
                tare.ToString(invariant.NumberFormat),
                SerializedString( nr_partii),
                ((byte)typKontroli).ToString(invariant),
                ((byte)status).ToString(invariant),
                ((byte)unit).ToString(invariant)
            };
        }

        /// <summary>
        /// Expects 23 strings in GetValues order. Integer fields are parsed without a provider, so
        /// they use the current culture, while doubles and dates use the invariant one. The
        /// invariant general date format keeps whole seconds only, so a text round trip drops
        /// fractions of a second and the DateTimeKind.
        /// </summary>
        protected override void DoSetValues(SequentialStringList reader)
        {
            id = UInt32.Parse(reader.GetNext());
            TimeStart = DateTime.Parse(reader.GetNext(), invariant);
            TimeStop = DateTime.Parse(reader.GetNext(), invariant);
            idOper = UInt32.Parse(reader.GetNext());
            idTowar = UInt32.Parse(reader.GetNext());
            licznoscPartii = Int32.Parse(reader.GetNext());
            liczbaPomiarow = Int32.Parse(reader.GetNext());
            suma = Double.Parse(reader.GetNext(), invariant.NumberFormat);
            srednia = Double.Parse(reader.GetNext(), invariant.NumberFormat);
            grSredniej = Double.Parse(reader.GetNext(), invariant.NumberFormat);
            odchStand = Double.Parse(reader.GetNext(), invariant.NumberFormat);
            min = Double.Parse(reader.GetNext(), invariant.NumberFormat);
            max = Double.Parse(reader.GetNext(), invariant.NumberFormat);
            T1 = Double.Parse(reader.GetNext(), invariant.NumberFormat);
            liczbaT1 = Int32.Parse(reader.GetNext());
            liczba2T1 = Int32.Parse(reader.GetNext());
            liczbaDyskwalifikujacaT1 = Int32.Parse(reader.GetNext());
            ilosc = Double.Parse(reader.GetNext(), invariant.NumberFormat);
            tare = Double.Parse(reader.GetNext(), invariant.NumberFormat);
            nr_partii = reader.GetNext();
            // Enum.Parse accepts either the numeric text GetValues writes or a member name,
            // ignoring case; a number with no matching member still parses, into an undefined
            // value.
            typKontroli = (ETypKontroliKTP)Enum.Parse(typeof(ETypKontroliKTP), reader.GetNext(), true);
            status = (EStatusKontroliKTP)Enum.Parse(typeof(EStatusKontroliKTP), reader.GetNext(), true);
            unit = (Unit)Enum.Parse(typeof(Unit), reader.GetNext(), true);
        }
    }
}
