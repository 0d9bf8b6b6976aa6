/*
 * Holds one package entry, whose masa field is a double, and converts it between a binary record
 * and a sequential string list. Create builds an instance from bytes via the inherited Serializer,
 * turning a reported failure into InvalidDataException. The binary form writes name, code, id,
 * masa, while the string list puts id first, and each writer must match its reader.
 */
using System;
using System.Collections.Generic;
using Rendatro.Communication.Localization;
using Rendatro.Streaming;
using System.IO;

namespace Rendatro.Devices.PUE7.Database
{
    public class PackageRecord : SequentialSerializer
    {
        /// <summary>
        /// Description: Nazwa.
        /// Unit/Range:  20 characters string.
        /// </summary>
        [DisplayNameEx("name")]
        [Sequential(1)]
        public string name { get; set; }

        /// <summary>
        /// Description: Kod.
        /// Unit/Range:  20 characters string.
        /// </summary>
        [Sequential(2)]
        [DisplayNameEx("code")]
        public string code { get; set; }

        /// <summary>
        /// Description: Index ID.
        /// Unit/Range:  0 - 4294967295.
        /// </summary>
        [DisplayNameEx("id")]
        [Sequential(0)]
        public uint id { get; set; }

        /// <summary>
        /// Description: Masa.
        /// Unit/Range:  0.001 - 10000.000. Unit g
        /// </summary>
        [Sequential(3)]
        [DisplayNameEx("masa")]
        public double masa { get; set; }

        public static PackageRecord Create(byte[] input)
        {
            PackageRecord inst = new PackageRecord();
            if (!inst.Serializer.Deserialize(input))
                throw new InvalidDataException("Input can't be deserialized");
            return inst;
        }

        /// <summary>
        /// The fixed part is 4 bytes for id and 8 for masa, so apart from the two length-prefixed
        /// strings a record takes 12 bytes.
        /// </summary>
        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(SerializedString(name));
            writer.Write(SerializedString(code));
            writer.Write(id);
            writer.Write(masa);
        }

        protected override bool DoDeserialize(BinaryReader reader)
        {
            name = reader.ReadString();
            code = reader.ReadString();
            id = reader.ReadUInt32();
            masa = reader.ReadDouble();
            return true;
        }

        protected override void DoGetValues(SequentialStringList writer)
        {
            writer.AddRange(GetValues());
        }

        private string[] GetValues()
        {
            // masa is formatted with the invariant number format, so 0.25 is written as "0.25",
            // never "0,25".
            return new string[] { id.ToString(invariant), SerializedString(name),
SerializedString(code),
masa.ToString(invariant.NumberFormat) };
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
            id = uint.Parse(reader.GetNext());
            name = reader.GetNext();
            code = reader.GetNext();
            // Parsed with the same invariant format, "0,25" reads as 25, because the comma counts
            // as a group separator.
            masa = double.Parse(reader.GetNext(), invariant.NumberFormat);
        }
    }
}
