/*
 * Holds one contractor entry and converts it between two forms: a binary record written and read
 * with BinaryWriter and BinaryReader, and a flat list of strings filled and consumed in sequence.
 * Create builds an instance from a byte buffer through the inherited Serializer and throws when
 * that reports failure. The binary form puts name and code before id. The string list starts with
 * id and follows the Sequential indices, so each writer and its reader must keep their own
 * matching order.
 */
using System;
using System.Collections.Generic;
using Rendatro.Communication.Localization;
using Rendatro.Streaming;
using System.IO;

namespace Rendatro.Devices.PUE7.Database
{
    public class ContractorRecord : SequentialSerializer
    {
        /// <summary>
        /// Description: Name.
        /// Unit/Range:  20 characters string.
        /// </summary>
        [Sequential(1)]
        [DisplayNameEx("name")]
        public string name { get; set; }

        /// <summary>
        /// Description: Code.
        /// Unit/Range:  20 characters string.
        /// </summary>
        [Sequential(2)]
        [DisplayNameEx("code")]
        public string code { get; set; }

        /// <summary>
        /// Description: Index ID.
        /// Unit/Range:  0 - 4294967295
        /// </summary>
        [DisplayNameEx("id")]
        [Sequential(0)]
        public uint id { get; set; }

        /// <summary>
        /// Description: Taxpayer Identification.
        /// Unit/Range:  10 characters string.
        /// </summary>
        [DisplayNameEx("nip")]
        [Sequential(3)]
        public string nip { get; set; }

        /// <summary>
        /// Description: Address.
        /// Unit/Range:  50 characters string.
        /// </summary>
        [Sequential(4)]
        [DisplayNameEx("adres")]
        public string adres { get; set; }

        /// <summary>
        /// Description: Zip Code.
        /// Unit/Range:  10 characters string.
        /// </summary>
        [DisplayNameEx("kodPocztowy")]
        [Sequential(5)]
        public string kodPocztowy { get; set; }

        /// <summary>
        /// Description: City.
        /// Unit/Range:  50 characters string.
        /// </summary>
        [Sequential(6)]
        [DisplayNameEx("miejsowosc")]
        public string miejsowosc { get; set; }

        /// <summary>
        /// Description: Discount.
        /// </summary>
        [DisplayNameEx("rabat")]
        [Sequential(7)]
        public double rabat { get; set; }

        /// <summary>
        /// Description: Label ID.
        /// </summary>
        [Sequential(8)]
        [DisplayNameEx("idEtyk")]
        public uint idEtyk { get; set; }

        public static ContractorRecord Create(byte[] input)
        {
            ContractorRecord inst = new ContractorRecord();
            // A false result from Deserialize becomes an InvalidDataException, so callers never
            // receive an instance whose deserialization reported failure.
            if (!inst.Serializer.Deserialize(input))
                throw new InvalidDataException("Input can't be deserialized");
            return inst;
        }

        /// <summary>
        /// Strings go out length-prefixed, id and idEtyk take 4 bytes each and rabat is an 8-byte
        /// double. With all six written strings empty, the record is 6 prefix bytes plus 16, or 22
        /// bytes.
        /// </summary>
        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(SerializedString(name));
            writer.Write(SerializedString(code));
            writer.Write(id);
            writer.Write(SerializedString(nip));
            writer.Write(SerializedString(adres));
            writer.Write(SerializedString(kodPocztowy));
            writer.Write(SerializedString(miejsowosc));
            writer.Write(rabat);
            writer.Write(idEtyk);
        }

        /// <summary>
        /// Reads fields in exactly the order DoSerialize wrote them; swapping any two shifts every
        /// later field. A short buffer makes the reader throw EndOfStreamException rather than
        /// return false.
        /// </summary>
        protected override bool DoDeserialize(BinaryReader reader)
        {
            name = reader.ReadString();
            code = reader.ReadString();
            id = reader.ReadUInt32();
            nip = reader.ReadString();
            adres = reader.ReadString();
            kodPocztowy = reader.ReadString();
            miejsowosc = reader.ReadString();
            rabat = reader.ReadDouble();
            idEtyk = reader.ReadUInt32();
            return true;
        }

        protected override void DoGetValues(SequentialStringList writer)
        {
            writer.AddRange(GetValues());
        }

        /// <summary>
        /// Numbers are formatted with the invariant culture, so a rabat of 12.5 becomes "12.5"
        /// whatever the machine's locale.
        /// </summary>
        private string[] GetValues()
        {
            return new string[] { id.ToString(invariant), SerializedString(name),
SerializedString(code),
SerializedString(nip),
SerializedString(adres),
SerializedString(kodPocztowy),
SerializedString(miejsowosc),
rabat.ToString(invariant.NumberFormat),
idEtyk.ToString(invariant) };
        }

        /// <summary>
        /// Consumes values in the order GetValues produced them. A parse failure on idEtyk throws
        /// after the earlier fields have already been overwritten.
        /// </summary>
        protected override void DoSetValues(SequentialStringList reader)
        {
            // uint.Parse throws OverflowException on "-1" or on anything above 4294967295, and
            // FormatException on non-digits.
            id = uint.Parse(reader.GetNext());
            name = reader.GetNext();
            code = reader.GetNext();
            nip = reader.GetNext();
            adres = reader.GetNext();
            kodPocztowy = reader.GetNext();
            miejsowosc = reader.GetNext();
            // With the invariant format a comma is a group separator, so "12,5" parses as 125
            // rather than 12.5.
            rabat = double.Parse(reader.GetNext(), invariant.NumberFormat);
            idEtyk = uint.Parse(reader.GetNext());
        }
    }
}
