/*
 * Holds six device fields (two strings, a factory number, a clock value and two calibration units)
 * and converts them between a binary form and a list of strings. Create is the entry point for
 * received bytes: it fills a new instance through the inherited Serializer and throws if that
 * reports failure. Both pairs of methods handle the six fields in one fixed order, which each side
 * has to keep.
 */
using System;
using System.IO;

using Rendatro.Streaming;
using Rendatro.Devices.PUE7.Database;
using Rendatro.Devices.PUE7.Synchronizer;
using Rendatro.Communication;

namespace Rendatro.Devices.PUE7.Synchronizer
{
    public class Pue7Info : SequentialSerializer
    {
        public string Identify;
        public string SoftwareVersion;
        public int FactoryNumber;
        public DateTime CurrentTime;
        public Unit CalibrationUnit;
        public Unit CalibrationUnit2;

        public static Pue7Info Create(byte[] input)
        {
            Pue7Info new_info = new Pue7Info();
            // A reported failure becomes InvalidDataException, so callers never receive an
            // instance that failed to deserialize.
            if (!new_info.Serializer.Deserialize(input))
                throw new InvalidDataException("Input can't be deserialized");
            return new_info;
        }


        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(SerializedString(Identify));
            writer.Write(SerializedString(SoftwareVersion));
            writer.Write(FactoryNumber);
            writer.Write(SerializedDateTime(CurrentTime));
            writer.Write((byte)CalibrationUnit);
            writer.Write((byte)CalibrationUnit2);
        }

        protected override bool DoDeserialize(BinaryReader reader)
        {
            Identify = reader.ReadString();
            SoftwareVersion = reader.ReadString();
            FactoryNumber = reader.ReadInt32();
            // The time arrives as a 64-bit value decoded with DateTime.FromBinary; DoSetValues
            // parses the same 64-bit number from text.
            CurrentTime = DateTime.FromBinary(reader.ReadInt64());
            // Unit bytes are cast without range checks, so an unknown byte still produces a Unit
            // value.
            CalibrationUnit = (Unit)reader.ReadByte();
            CalibrationUnit2 = (Unit)reader.ReadByte();

            return true;
        }

        protected override void DoGetValues(SequentialStringList writer)
        {
            writer.Add(SerializedString(Identify));
            writer.Add(SerializedString(SoftwareVersion));
            writer.Add(FactoryNumber.ToString(invariant));
            writer.Add(SerializedDateTime(CurrentTime).ToString(invariant));
            writer.Add(((byte)CalibrationUnit).ToString(invariant));
            writer.Add(((byte)CalibrationUnit2).ToString(invariant));
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
            Identify = reader.GetNext();
            SoftwareVersion = reader.GetNext();
            FactoryNumber = int.Parse(reader.GetNext(), invariant);
            CurrentTime = DateTime.FromBinary(long.Parse(reader.GetNext(), invariant));
            CalibrationUnit = (Unit)byte.Parse(reader.GetNext(), invariant);
            CalibrationUnit2 = (Unit)byte.Parse(reader.GetNext(), invariant);
        }
    }
}
