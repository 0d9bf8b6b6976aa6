/*
 * Holds one universal variable of wartosc, numer and id, converted between a binary record and a
 * sequential string list. Create fills a new instance from bytes through the inherited Serializer
 * and throws InvalidDataException when that reports failure. The string list starts with id, while
 * the binary form ends with it.
 */
using System;
using System.Collections.Generic;
using Rendatro.Communication.Localization;
using Rendatro.Streaming;
using System.IO;

namespace Rendatro.Devices.PUE7.Database
{
    public class UniversalVariableRecord : SequentialSerializer
    {
        /// <summary>
        /// Description: Wartość.
        /// Unit/Range:  30 characters string.
        /// </summary>
        [Sequential(1)]
        [DisplayNameEx("wartosc")]
        public string wartosc { get; set; }

        /// <summary>
        /// Description: Numer.
        /// Unit/Range:  20 characters string.
        /// </summary>
        [DisplayNameEx("numer")]
        [Sequential(2)]
        public string numer { get; set; }

        /// <summary>
        /// Description: Index ID.
        /// Unit/Range:  0 - 4294967295.
        /// </summary>
        [DisplayNameEx("id")]
        [Sequential(0)]
        public uint id { get; set; }

        public static UniversalVariableRecord Create(byte[] input)
        {
            UniversalVariableRecord inst = new UniversalVariableRecord();
            if (!inst.Serializer.Deserialize(input))
                throw new InvalidDataException("Input can't be deserialized");
            return inst;
        }

        /// <summary>
        /// Two length-prefixed strings come first, and id makes up the last four bytes this method
        /// writes.
        /// </summary>
        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(SerializedString(wartosc));
            writer.Write(SerializedString(numer));
            writer.Write(id);
        }

        /// <summary>
        /// Reads the two strings before id to mirror DoSerialize; short input throws rather than
        /// returning false.
        /// </summary>
        protected override bool DoDeserialize(BinaryReader reader)
        {
            wartosc = reader.ReadString();
            numer = reader.ReadString();
            id = reader.ReadUInt32();
            return true;
        }

        protected override void DoGetValues(SequentialStringList writer)
        {
            writer.AddRange(GetValues());
        }

        private string[] GetValues()
        {
            return new string[] { id.ToString(invariant), SerializedString(wartosc),
SerializedString(numer) };
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
            // The order here must match GetValues: id, wartosc, numer. A bad id throws before
            // either string changes.
            id = uint.Parse(reader.GetNext());
            wartosc = reader.GetNext();
            numer = reader.GetNext();
        }
    }
}
