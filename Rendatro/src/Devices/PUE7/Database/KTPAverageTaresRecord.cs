/*
 * Holds one record of nine fields and converts it both ways between a fixed binary layout and a
 * list of strings, through overrides of the SequentialSerializer base. Create fills a new instance
 * from bytes through the inherited Serializer and throws if that reports failure. The four
 * conversion methods visit the fields in the same order as the Sequential indices 0 to 8, so a
 * field that is added or moved must change in each of them.
 */
using Rendatro.Communication.Localization;
using Rendatro.Streaming;
using System;
using System.ComponentModel;
using System.IO;

namespace Rendatro.Devices.PUE7.Database
{
    [ReadOnly(true)]
    public class KTPAverageTaresRecord : SequentialSerializer
    {
        /// <summary>
        /// DoDeserialize never returns false, so short input shows up instead as
        /// EndOfStreamException from its BinaryReader calls.
        /// </summary>
        public static KTPAverageTaresRecord Create(byte[] input)
        {
            KTPAverageTaresRecord result = new KTPAverageTaresRecord();
            if (!result.Serializer.Deserialize(input))
                throw new InvalidDataException("Input can't be deserialized");
            return result;
        }
        [Sequential(0)]
        [DisplayNameEx("id")]
        public UInt32 id { get; set; }
        [Sequential(1)]
        [DisplayNameEx("dateTime")]
        public DateTime dateTime { get; set; }
        [Sequential(2)]
        [DisplayNameEx("idOper")]
        public UInt32 idOper { get; set; }
        [Sequential(3)]
        [DisplayNameEx("idTowaru")]
        public UInt32 idTowaru { get; set; }
        [Sequential(4)]
        [DisplayNameEx("liczbaPomiarow")]
        public Int32 liczbaPomiarow { get; set; }
        [Sequential(5)]
        [DisplayNameEx("sredniaTara")]
        public Double sredniaTara { get; set; }
        [Sequential(6)]
        [DisplayNameEx("odchStand")]
        public Double odchStand { get; set; }
        [Sequential(7)]
        [DisplayNameEx("grOdchStand")]
        public Double grOdchStand { get; set; }
        [Sequential(8)]
        [DisplayNameEx("status")]
        public EStatusKontroliKTP status { get; set; }


        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(id);
            writer.Write(SerializedDateTime(dateTime));
            writer.Write(idOper);
            writer.Write(idTowaru);
            writer.Write(liczbaPomiarow);
            writer.Write(sredniaTara);
            writer.Write(odchStand);
            writer.Write(grOdchStand);
            writer.Write((byte)status);
        }
        /// <summary>
        /// Consumes 49 bytes: 4 for id, 8 for the date (read as an Int64 and given to
        /// DateTime.FromBinary), 4 each for the next three fields, 8 for each double and 1 for
        /// status. A status byte that matches no member becomes an undefined enum value without
        /// error.
        /// </summary>
        protected override bool DoDeserialize(BinaryReader reader)
        {
            id = reader.ReadUInt32();
            dateTime = DateTime.FromBinary(reader.ReadInt64());
            idOper = reader.ReadUInt32();
            idTowaru = reader.ReadUInt32();
            liczbaPomiarow = reader.ReadInt32();
            sredniaTara = reader.ReadDouble();
            odchStand = reader.ReadDouble();
            grOdchStand = reader.ReadDouble();
            status = (EStatusKontroliKTP)reader.ReadByte();
            return true;
        }

        protected override void DoGetValues(SequentialStringList writer)
        {
            writer.AddRange(GetValues());
        }

        /// <summary>
        /// Doubles use the invariant number format, so 12.5 is written "12.5" and never "12,5",
        /// which matches the parse in DoSetValues; status is written as its numeric byte.
        /// </summary>
        private string[] GetValues()
        {
            return new String[]{
                id.ToString(invariant),
                dateTime.ToString(invariant),
                idOper.ToString(invariant),
                idTowaru.ToString(invariant),
                liczbaPomiarow.ToString(invariant),
                sredniaTara.ToString(invariant.NumberFormat),
                odchStand.ToString(invariant.NumberFormat),
                grOdchStand.ToString(invariant.NumberFormat),
                ((byte)status).ToString(invariant)
            };
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
            id = UInt32.Parse(reader.GetNext());
            // The invariant general date format keeps whole seconds only, so a date taken through
            // GetValues and back here loses its fraction of a second and its DateTimeKind, unlike
            // the binary path.
            dateTime = DateTime.Parse(reader.GetNext(), invariant);
            idOper = UInt32.Parse(reader.GetNext());
            idTowaru = UInt32.Parse(reader.GetNext());
            liczbaPomiarow = Int32.Parse(reader.GetNext());
            sredniaTara = Double.Parse(reader.GetNext(), invariant.NumberFormat);
            odchStand = Double.Parse(reader.GetNext(), invariant.NumberFormat);
            grOdchStand = Double.Parse(reader.GetNext(), invariant.NumberFormat);
            // Enum.Parse accepts either the numeric text that GetValues writes or a member name,
            // ignoring case.
            status = (EStatusKontroliKTP)Enum.Parse(typeof(EStatusKontroliKTP), reader.GetNext(), true);
        }
    }
}
