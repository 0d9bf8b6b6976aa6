/*
 * Defines recipe step types derived from Skladnik. Each passes its step kind to the base
 * constructor and adds its own payload after whatever the base writes. Every type keeps two
 * matching pairs of methods: DoSerialize/DoDeserialize for a binary form and
 * DoGetValues/DoSetValues for a list of strings. Within each pair, the fields must be written and
 * read in the same order, or every later value shifts. The tarring step carries no payload, the
 * tare step a double, and the two item-id steps a uint. The two flag types pack twelve three-state
 * flags into a pair of int bit fields, mask and state.
 */
using System.IO;
using Rendatro.Streaming;

namespace Rendatro.Devices.PUE7.Database.Recipe
{
    /// <summary>
    /// Step with no fields of its own; it does not override DoSerialize or DoGetValues, so only the
    /// base class output is produced for it.
    /// </summary>
    public class SkladnikTaruj : Skladnik
    {
        public SkladnikTaruj()
            : base(SkladnikTyp.ActionTarring)
        {
        }


        /// <summary>
        /// Consumes no bytes and reports success, leaving the reader position unchanged to match
        /// the empty payload.
        /// </summary>
        protected override bool DoDeserialize(BinaryReader reader)
        {
            return true;
        }

        /// <summary>
        /// Takes no tokens from the list, in line with DoGetValues adding nothing beyond the base
        /// values.
        /// </summary>
        protected override void DoSetValues(SequentialStringList reader)
        {
        }
    }

    public class SkladnikUstawTare : Skladnik
    {
        public SkladnikUstawTare()
            : base(SkladnikTyp.ActionSetTare)
        {
        }

        [Rendatro.Streaming.Sequential(1)]
        [Rendatro.Communication.Localization.DisplayNameEx("Tare")]
        public double Tare { get; set; }

        /// <summary>
        /// Tare is stored as an 8-byte double in binary form and as invariant-culture text in the
        /// string form.
        /// </summary>
        protected override void DoSerialize(BinaryWriter writer)
        {
            base.DoSerialize(writer);
            // Appends the 8 bytes after the base payload; DoDeserialize reads them back with
            // ReadDouble.
            writer.Write(Tare);
        }

        protected override void DoGetValues(SequentialStringList writer)
        {
            base.DoGetValues(writer);

            // Invariant culture fixes '.' as the decimal separator, so 12.5 is written as "12.5"
            // under any machine locale and parsed back the same way by DoSetValues.
            writer.Add(Tare.ToString(SequentialSerializer.invariant));
        }

        protected override bool DoDeserialize(BinaryReader reader)
        {
            // Reads exactly the 8 bytes DoSerialize appended; a stream that ends early makes
            // ReadDouble throw EndOfStreamException instead of this method returning false.
            Tare = reader.ReadDouble();

            return true;
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
            // Consumes one token; text that is not a number makes double.Parse throw
            // FormatException.
            Tare = double.Parse(reader.GetNext(), SequentialSerializer.invariant);
        }
    }

    /// <summary>
    /// Carries one item id as a uint, in the same layout as SkladnikPodajLiczbePorcji; only the
    /// step kind passed to the base differs.
    /// </summary>
    public class SkladnikPodajMase : Skladnik
    {
        [Rendatro.Streaming.Sequential(1)]
        [Rendatro.Communication.Localization.DisplayNameEx("IdTowaru")]
        public uint IdTowaru { get; set; }

        public SkladnikPodajMase()
            : base(SkladnikTyp.PodajMase)
        {
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            base.DoSerialize(writer);
            // Writes the id as 4 bytes, read back by ReadUInt32 in DoDeserialize.
            writer.Write(IdTowaru);
        }

        protected override void DoGetValues(SequentialStringList writer)
        {
            base.DoGetValues(writer);

            // Plain decimal text; uint.Parse in DoSetValues rejects negative or too-large tokens
            // with an exception, for example "4294967296" overflows.
            writer.Add(IdTowaru.ToString());
        }

        protected override bool DoDeserialize(BinaryReader reader)
        {
            IdTowaru = reader.ReadUInt32();

            return true;
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
            IdTowaru = uint.Parse(reader.GetNext());
        }
    }

    /// <summary>
    /// Same payload and methods as SkladnikPodajMase, tagged with the portion-count step kind.
    /// </summary>
    public class SkladnikPodajLiczbePorcji : Skladnik
    {
        [Rendatro.Streaming.Sequential(1)]
        [Rendatro.Communication.Localization.DisplayNameEx("IdTowaru")]
        public uint IdTowaru { get; set; }

        public SkladnikPodajLiczbePorcji()
            : base(SkladnikTyp.PodajLiczbePorcji)
        {
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            base.DoSerialize(writer);
            writer.Write(IdTowaru);
        }

        protected override void DoGetValues(SequentialStringList writer)
        {
            base.DoGetValues(writer);

            writer.Add(IdTowaru.ToString());
        }

        protected override bool DoDeserialize(BinaryReader reader)
        {
            IdTowaru = reader.ReadUInt32();

            return true;
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
            IdTowaru = uint.Parse(reader.GetNext());
        }
    }

    /// <summary>
    /// Holds twelve three-state flags in two ints: a set bit in mask marks flag i as defined, and
    /// the matching bit in state gives its value. Through the properties, only bits 0 to 11 are
    /// used.
    /// </summary>
    public class SkladnikUstawFlagi : Skladnik
    {
        [System.ComponentModel.TypeConverter(typeof(Rendatro.Utils.LocalizedEnumConverter))]
        public enum EOutState : byte
        {
            None,
            D_0,
            D_1,
        }

        /// <summary>
        /// These two fields are the only storage; the Flag properties and both serialized forms all
        /// read and write them.
        /// </summary>
        int mask = 0;
        int state = 0;

        public SkladnikUstawFlagi()
            : base(SkladnikTyp.UstawFlagi)
        {
        }

        [Rendatro.Streaming.Sequential(1)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag01")]
        public EOutState Flag01 { get { return Get(0); } set { Set(0, value); } }

        [Rendatro.Streaming.Sequential(2)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag02")]
        public EOutState Flag02 { get { return Get(1); } set { Set(1, value); } }

        [Rendatro.Streaming.Sequential(3)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag03")]
        public EOutState Flag03 { get { return Get(2); } set { Set(2, value); } }

        [Rendatro.Streaming.Sequential(4)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag04")]
        public EOutState Flag04 { get { return Get(3); } set { Set(3, value); } }

        [Rendatro.Streaming.Sequential(5)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag05")]
        public EOutState Flag05 { get { return Get(4); } set { Set(4, value); } }

        [Rendatro.Streaming.Sequential(6)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag06")]
        public EOutState Flag06 { get { return Get(5); } set { Set(5, value); } }

        [Rendatro.Streaming.Sequential(7)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag07")]
        public EOutState Flag07 { get { return Get(6); } set { Set(6, value); } }

        [Rendatro.Streaming.Sequential(8)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag08")]
        public EOutState Flag08 { get { return Get(7); } set { Set(7, value); } }

        [Rendatro.Streaming.Sequential(9)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag09")]
        public EOutState Flag09 { get { return Get(8); } set { Set(8, value); } }

        [Rendatro.Streaming.Sequential(10)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag10")]
        public EOutState Flag10 { get { return Get(9); } set { Set(9, value); } }

        [Rendatro.Streaming.Sequential(11)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag11")]
        public EOutState Flag11 { get { return Get(10); } set { Set(10, value); } }

        [Rendatro.Streaming.Sequential(12)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag12")]
        public EOutState Flag12 { get { return Get(11); } set { Set(11, value); } }

        /// <summary>
        /// Example: mask = 5 and state = 4 give Flag01 = D_0 (bit 0 in mask only), Flag02 = None
        /// (bit 1 not in mask) and Flag03 = D_1 (bit 2 in both).
        /// </summary>
        private EOutState Get(int index)
        {
            int flag = (1 << index);

            // State bits whose mask bit is clear are ignored. That case arises only when
            // DoDeserialize or DoSetValues load the raw fields.
            if ((mask & flag) == flag)
                return (state & flag) == flag ? EOutState.D_1 : EOutState.D_0;
            
            return EOutState.None;
        }

        /// <summary>
        /// Keeps state a subset of mask, since every branch either sets the mask bit or clears both
        /// bits. Example: Set(2, D_1) with both fields at 0 gives flag = 4, so mask = 4 and state =
        /// 4.
        /// </summary>
        private bool Set(int index, EOutState value)
        {
            int flag = (1 << index);

            switch (value)
            {
            case EOutState.D_0:
                mask |= flag;
                state &= ~flag;
                break;
            case EOutState.D_1:
                mask |= flag;
                state |= flag;
                break;
            // Covers None and any other byte value cast to EOutState, treating all of them as
            // undefined.
            default:
                mask &= ~flag;
                state &= ~flag;
                break;
            }

            // Returns true in every case.
            return true;
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            base.DoSerialize(writer);
            // Writes mask, then state, as two 4-byte ints; DoDeserialize reads them in the same
            // order.
            writer.Write(mask);
            writer.Write(state);
        }

        protected override void DoGetValues(SequentialStringList writer)
        {
            base.DoGetValues(writer);

            writer.Add(mask.ToString());
            // Both fields go out as decimal integers, forming two tokens after the base values.
            writer.Add(state.ToString());
        }

        protected override bool DoDeserialize(BinaryReader reader)
        {
            // Loads the raw bit fields without checking them, so bits above 11, or state bits
            // outside mask, are kept as read.
            mask = reader.ReadInt32();
            state = reader.ReadInt32();

            return true;
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
            // Consumes two tokens, mask first; non-integer text makes int.Parse throw.
            mask = int.Parse(reader.GetNext());
            state = int.Parse(reader.GetNext());
        }
    }

    /// <summary>
    /// Uses the same mask/state encoding and bit numbering as SkladnikUstawFlagi, with its own enum
    /// and step kind. A change to the encoding in one class has to be repeated in the other for the
    /// two to stay alike.
    /// </summary>
    public class SkladnikWarunekFlag : Skladnik
    {
        [System.ComponentModel.TypeConverter(typeof(Rendatro.Utils.LocalizedEnumConverter))]
        public enum EFlagState : byte
        {
            None,
            D_0,
            D_1,
        }

        int mask = 0;
        int state = 0;

        public SkladnikWarunekFlag()
            : base(SkladnikTyp.WarunekFlag)
        {
        }

        [Rendatro.Streaming.Sequential(1)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag01")]
        public EFlagState Flag01 { get { return Get(0); } set { Set(0, value); } }

        [Rendatro.Streaming.Sequential(2)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag02")]
        public EFlagState Flag02 { get { return Get(1); } set { Set(1, value); } }

        [Rendatro.Streaming.Sequential(3)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag03")]
        public EFlagState Flag03 { get { return Get(2); } set { Set(2, value); } }

        [Rendatro.Streaming.Sequential(4)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag04")]
        public EFlagState Flag04 { get { return Get(3); } set { Set(3, value); } }

        [Rendatro.Streaming.Sequential(5)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag05")]
        public EFlagState Flag05 { get { return Get(4); } set { Set(4, value); } }

        [Rendatro.Streaming.Sequential(6)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag06")]
        public EFlagState Flag06 { get { return Get(5); } set { Set(5, value); } }

        [Rendatro.Streaming.Sequential(7)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag07")]
        public EFlagState Flag07 { get { return Get(6); } set { Set(6, value); } }

        [Rendatro.Streaming.Sequential(8)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag08")]
        public EFlagState Flag08 { get { return Get(7); } set { Set(7, value); } }

        [Rendatro.Streaming.Sequential(9)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag09")]
        public EFlagState Flag09 { get { return Get(8); } set { Set(8, value); } }

        [Rendatro.Streaming.Sequential(10)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag10")]
        public EFlagState Flag10 { get { return Get(9); } set { Set(9, value); } }

        [Rendatro.Streaming.Sequential(11)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag11")]
        public EFlagState Flag11 { get { return Get(10); } set { Set(10, value); } }

        [Rendatro.Streaming.Sequential(12)]
        [Rendatro.Communication.Localization.DisplayNameEx("Flag12")]
        public EFlagState Flag12 { get { return Get(11); } set { Set(11, value); } }

        /// <summary>
        /// Same decoding as SkladnikUstawFlagi.Get: a clear mask bit yields None, whatever the
        /// state bit holds.
        /// </summary>
        private EFlagState Get(int index)
        {
            int flag = (1 << index);

            if( (mask & flag) == flag)
                return (state & flag) == flag ? EFlagState.D_1 : EFlagState.D_0;

            return EFlagState.None;
        }

        /// <summary>
        /// Same update as SkladnikUstawFlagi.Set, so state stays a subset of mask when it is
        /// changed through the properties.
        /// </summary>
        private bool Set(int index, EFlagState value)
        {
            int flag = (1 << index);

            switch (value)
            {
                case EFlagState.D_0:
                    mask |= flag;
                    state &= ~flag;
                    break;
                case EFlagState.D_1:
                    mask |= flag;
                    state |= flag;
                    break;
                default:
                    mask &= ~flag;
                    state &= ~flag;
                    break;
            }
   
            return true;
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            base.DoSerialize(writer);
            // Binary layout is mask then state, identical to SkladnikUstawFlagi.
            writer.Write(mask);
            writer.Write(state);
        }

        protected override void DoGetValues(SequentialStringList writer)
        {
            base.DoGetValues(writer);

            writer.Add(mask.ToString());
            writer.Add(state.ToString());
        }

        protected override bool DoDeserialize(BinaryReader reader)
        {
            mask = reader.ReadInt32();
            state = reader.ReadInt32();

            return true;
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
            // Reads mask before state, matching the token order of DoGetValues.
            mask = int.Parse(reader.GetNext());
            state = int.Parse(reader.GetNext());
        }
    }
}
