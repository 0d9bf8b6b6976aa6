/*
 * Holds one record of eight fields and converts it both ways between a binary layout and a list of
 * strings, through overrides of the SequentialSerializer base. Create fills a new instance from
 * bytes through the inherited Serializer and throws if that reports failure. All four conversion
 * methods follow the Sequential indices 0 to 7 and must change together.
 */
using Rendatro.Communication.Localization;
using Rendatro.Streaming;
using System;
using System.ComponentModel;
using System.IO;

namespace Rendatro.Devices.PUE7.Database
{
    [ReadOnly(true)]
    public class RecipeReportRecord : SequentialSerializer
    {
        /// <summary>
        /// DoDeserialize never returns false, so short input surfaces as EndOfStreamException from
        /// its reads.
        /// </summary>
        public static RecipeReportRecord Create(byte[] input)
        {
            RecipeReportRecord result = new RecipeReportRecord();
            if (!result.Serializer.Deserialize(input))
                throw new InvalidDataException("Input can't be deserialized");
            return result;
        }

        [Sequential(0)]
        [DisplayNameEx("ID")]
        public UInt32 ID { get; set; }
        [Sequential(1)]
        [DisplayNameEx("TimeStart.Rec")]
        public DateTime TimeStart { get; set; }
        [Sequential(2)]
        [DisplayNameEx("TimeStop")]
        public DateTime TimeStop { get; set; }
        [Sequential(3)]
        [DisplayNameEx("IdReceptury")]
        public UInt32 IdReceptury { get; set; }
        [Sequential(4)]
        [DisplayNameEx("IdOper")]
        public UInt32 IdOper { get; set; }
        [Sequential(5)]
        [DisplayNameEx("IdKontrah")]
        public UInt32 IdKontrah { get; set; }
        [Sequential(6)]
        [DisplayNameEx("Status")]
        public EStatusReceptury Status { get; set; }
        [Sequential(7)]
        [DisplayNameEx("LiczbaWazen")]
        public Int32 LiczbaWazen { get; set; }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(ID);
            writer.Write(SerializedDateTime(TimeStart));
            writer.Write(SerializedDateTime(TimeStop));
            writer.Write(IdReceptury);
            writer.Write(IdOper);
            writer.Write(IdKontrah);
            writer.Write((byte)Status);
            writer.Write(LiczbaWazen);
        }
        /// <summary>
        /// Reads 37 bytes: 4 for ID, 8 for each date (an Int64 given to DateTime.FromBinary), 4
        /// each for the three ids, 1 for Status and 4 for LiczbaWazen. Status sits before
        /// LiczbaWazen here, whereas the other records put their enum bytes last.
        /// </summary>
        protected override bool DoDeserialize(BinaryReader reader)
        {
            ID = reader.ReadUInt32();
            TimeStart = DateTime.FromBinary(reader.ReadInt64());
            TimeStop = DateTime.FromBinary(reader.ReadInt64());
            IdReceptury = reader.ReadUInt32();
            IdOper = reader.ReadUInt32();
            IdKontrah = reader.ReadUInt32();
            Status = (EStatusReceptury)reader.ReadByte();
            LiczbaWazen = reader.ReadInt32();
            return true;
        }

        protected override void DoGetValues(SequentialStringList writer)
        {
            writer.AddRange(GetValues());
        }
        /// <summary>
        /// Only the dates take the invariant culture; the integers use the current culture's
        /// formatting, and Status is written as its numeric byte, such as "3".
        /// </summary>
        private string[] GetValues()
        {
            return new String[]{
                ID.ToString(),
                TimeStart.ToString(invariant),
                TimeStop.ToString(invariant),
                IdReceptury.ToString(),
                IdOper.ToString(),
                IdKontrah.ToString(),
                ((byte)Status).ToString(),
                LiczbaWazen.ToString()
            };
        }
        protected override void DoSetValues(SequentialStringList reader)
        {
            ID = UInt32.Parse(reader.GetNext());
            TimeStart = DateTime.Parse(reader.GetNext(), invariant);
            TimeStop = DateTime.Parse(reader.GetNext(), invariant);
            IdReceptury = UInt32.Parse(reader.GetNext());
            IdOper = UInt32.Parse(reader.GetNext());
            IdKontrah = UInt32.Parse(reader.GetNext());
            // Byte.Parse accepts only numeric text from 0 to 255, so a status name does not parse
            // here and a larger number throws OverflowException.
            Status = (EStatusReceptury)Byte.Parse(reader.GetNext());
            LiczbaWazen = Int32.Parse(reader.GetNext());
        }
    }
}
