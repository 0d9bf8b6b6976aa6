/*
 * Holds one status snapshot: mode, platform and range bytes, unit, precision, a mass as text,
 * tare, zero and stable flags, reference mass, min, max, an ELandrynki value, seven uint ids, a
 * series text and optional barcode fields. Create turns received bytes into an instance through
 * the inherited Serializer and throws InvalidDataException if that reports failure.
 * DoSerialize/DoDeserialize and DoGetValues/DoSetValues list the fields in the same fixed order.
 * The barcode pair comes last, so input that ends after NrSerii is still accepted, leaving those
 * fields unset.
 */
using System;
using System.IO;

using Rendatro.Streaming;
using Rendatro.Devices.PUE7.Database;
using Rendatro.Devices.PUE7.Synchronizer;
using Rendatro.Communication;

namespace Rendatro.Devices.PUE7.Synchronizer
{
    public class Pue7Status : SequentialSerializer
    {
        public Pue7Mode mode;
        public byte platforma;
        public byte zakres;
        public Unit unit;
        public byte precision;
              
        public string masa;
        public double tara;
        public bool isZero;
        public bool isStable;
        public double masaWzorca;
        public double min;
        public double max;
        public ELandrynki landrynki;     

        public uint idOper;
        public uint idTowar;
        public uint idKontrah;
        public uint idOpak;
        public uint idMagazSource;
        public uint idMagazDest;
        public uint idZlecenie;
        public string NrSerii;

        public string BarcodeValue;
        public DateTime BarcodeTime;


        public static Pue7Status Create(byte[] input)
        {
            Pue7Status new_status = new Pue7Status();
            if (!new_status.Serializer.Deserialize(input))
                throw new InvalidDataException("Input can't be deserialized");
            return new_status;
        }

        public override string ToString()
        {
            // Debug text in its own field order, not the serialized one. The widths pad short
            // values; for example, {4,5} right-aligns isStable, turning "True" into " True".
            return string.Format("m:{0,4}; t:{1,4}; u:{2,3}; l:{3,4}; st:{4,5}; z:{5,5}; pr:{6,2}; min:{7,5}; max:{8,5}; pl:{9,1}; r:{10,1}; mod:{11,6}; zl:{12,6}; wz:{13,6}",
                masa, tara, unit, landrynki, isStable,isZero,precision,min,max,platforma,zakres,mode,idZlecenie,masaWzorca);
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write((byte)mode);
            writer.Write(platforma);
            writer.Write(zakres);
            writer.Write((byte)unit);	
            writer.Write(precision);	    
       
            // masa is carried as text rather than a number and goes through SerializedString like
            // the other strings here.
            writer.Write(SerializedString(masa));
            writer.Write(tara);
            writer.Write(isZero);
            writer.Write(isStable);
            writer.Write(masaWzorca);
            
            writer.Write(min);
            writer.Write(max);
            writer.Write((byte)landrynki);

            writer.Write(idOper);
            writer.Write(idTowar);
            writer.Write(idKontrah);
            writer.Write(idOpak);
            writer.Write(idMagazSource);
            writer.Write(idMagazDest);
            writer.Write(idZlecenie);
            writer.Write(SerializedString(NrSerii));

            writer.Write(SerializedString(BarcodeValue));
            writer.Write(SerializedDateTime(BarcodeTime));
        }

        protected override bool DoDeserialize(BinaryReader reader)
        {
            // Each read must mirror DoSerialize: single bytes for the enums and small numbers,
            // 8-byte doubles, 1-byte booleans and 4-byte uints.
            mode        = (Pue7Mode)reader.ReadByte();
            platforma   = reader.ReadByte();
            zakres    = reader.ReadByte();

            unit = (Unit)reader.ReadByte();     
            precision = reader.ReadByte();
            
            masa = reader.ReadString();
            tara = reader.ReadDouble();
            
            isZero = reader.ReadBoolean();
            isStable = reader.ReadBoolean();
            masaWzorca = reader.ReadDouble();
            
            min = reader.ReadDouble();
            max = reader.ReadDouble();
            
            landrynki = (ELandrynki)reader.ReadByte();

            idOper = reader.ReadUInt32();
            idTowar = reader.ReadUInt32();
            idKontrah = reader.ReadUInt32();
            idOpak = reader.ReadUInt32();
            idMagazSource = reader.ReadUInt32();
            idMagazDest = reader.ReadUInt32();
            idZlecenie = reader.ReadUInt32();
            NrSerii = reader.ReadString();

            // Returns early when the stream ends right after NrSerii, so shorter input without
            // barcode data still deserializes. BarcodeValue and BarcodeTime then keep their
            // current values, which are null and DateTime.MinValue on an instance made by Create.
            if (reader.BaseStream.Length == reader.BaseStream.Position)
                return true;
            
            BarcodeValue = reader.ReadString();
            // The barcode time is a 64-bit value decoded by DateTime.FromBinary, the same decoding
            // used for the text form.
            BarcodeTime = DateTime.FromBinary(reader.ReadInt64());

            return true;
        }

        protected override void DoGetValues(SequentialStringList writer)
        {
            writer.Add(((byte)mode).ToString(invariant));
            writer.Add(platforma.ToString(invariant));
            writer.Add(zakres.ToString(invariant));
            writer.Add(((byte)unit).ToString(invariant));
            writer.Add(precision.ToString(invariant));

            writer.Add(SerializedString(masa));
            // The "R" round-trip format keeps every needed digit, so double.Parse in DoSetValues
            // gets back the same value; for example, 0.1 + 0.2 is written as 0.30000000000000004.
            writer.Add(tara.ToString("R", invariant));
            // bool.ToString yields "True" or "False", which bool.Parse in DoSetValues accepts.
            writer.Add(isZero.ToString(invariant));
            writer.Add(isStable.ToString(invariant));
            writer.Add(masaWzorca.ToString("R", invariant));

            writer.Add(min.ToString("R", invariant));
            writer.Add(max.ToString("R", invariant));
            writer.Add(((byte)landrynki).ToString(invariant));

            writer.Add(idOper.ToString(invariant));
            writer.Add(idTowar.ToString(invariant));
            writer.Add(idKontrah.ToString(invariant));
            writer.Add(idOpak.ToString(invariant));
            writer.Add(idMagazSource.ToString(invariant));
            writer.Add(idMagazDest.ToString(invariant));
            writer.Add(idZlecenie.ToString(invariant));
            writer.Add(SerializedString(NrSerii));

            writer.Add(SerializedString(BarcodeValue));
            writer.Add(SerializedDateTime(BarcodeTime).ToString(invariant));
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
            // Parsing must follow DoGetValues token for token; enum values are parsed as a byte
            // and cast without range checks.
            mode = (Pue7Mode)byte.Parse(reader.GetNext(), invariant);
            platforma = byte.Parse(reader.GetNext(), invariant);
            zakres = byte.Parse(reader.GetNext(), invariant);
            unit = (Unit)byte.Parse(reader.GetNext(), invariant);
            precision = byte.Parse(reader.GetNext(), invariant);

            masa = reader.GetNext();
            tara = double.Parse(reader.GetNext(), invariant);
            isZero = bool.Parse(reader.GetNext());
            isStable = bool.Parse(reader.GetNext());
            masaWzorca = double.Parse(reader.GetNext(), invariant);

            min = double.Parse(reader.GetNext(), invariant);
            max = double.Parse(reader.GetNext(), invariant);
            landrynki = (ELandrynki)byte.Parse(reader.GetNext(), invariant);

            idOper = uint.Parse(reader.GetNext(), invariant);
            idTowar = uint.Parse(reader.GetNext(), invariant);
            idKontrah = uint.Parse(reader.GetNext(), invariant);
            idOpak = uint.Parse(reader.GetNext(), invariant);
            idMagazSource = uint.Parse(reader.GetNext(), invariant);
            idMagazDest = uint.Parse(reader.GetNext(), invariant);
            idZlecenie = uint.Parse(reader.GetNext(), invariant);
            NrSerii = reader.GetNext();

            // Mirrors the stream-length check in DoDeserialize: a list that ends after NrSerii
            // leaves the barcode fields untouched.
            if (!reader.HasNext)
                return;

            BarcodeValue = reader.GetNext();
            // The time token is the 64-bit number written by DoGetValues, parsed with invariant
            // culture and decoded by FromBinary.
            BarcodeTime = DateTime.FromBinary(long.Parse(reader.GetNext(), invariant));
        }
    }
}
