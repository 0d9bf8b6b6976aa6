/*
 * Recipe step kinds, one class per SkladnikTyp value, each handing its type to the Skladnik base.
 * None of these classes holds data of its own beyond that type. Their DoDeserialize returns true
 * without reading, and their DoSetValues takes nothing from the list, so binary and text input
 * alike leave only the type set here.
 */
using System.IO;
using Rendatro.Streaming;

namespace Rendatro.Devices.PUE7.Database.Recipe
{
    public class SkladnikDozujAuto : Skladnik
    {
        public SkladnikDozujAuto()
            : base(SkladnikTyp.DozujAuto)
        {
        }

        /// <summary>
        /// Returning true reports the step as read. Nothing is read from reader here, so its
        /// position is whatever the caller left.
        /// </summary>
        protected override bool DoDeserialize(BinaryReader reader)
        {
            return true;
        }

        /// <summary>
        /// No values are taken from the list here.
        /// </summary>
        protected override void DoSetValues(SequentialStringList reader)
        {
        }
    }

    public class SkladnikDozujRecznie : Skladnik
    {
        public SkladnikDozujRecznie()
            : base(SkladnikTyp.DozujRecznie)
        {
        }

        protected override bool DoDeserialize(BinaryReader reader)
        {
            return true;
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
        }
    }

    public class SkladnikUstawWyjscia : Skladnik
    {
        /// <summary>
        /// This class maps to SkladnikTyp.Wyjscia, whose name differs from the class name.
        /// </summary>
        public SkladnikUstawWyjscia()
            : base(SkladnikTyp.Wyjscia)
        {
        }

        protected override bool DoDeserialize(BinaryReader reader)
        {
            return true;
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
        }
    }

    public class SkladnikOpoznienie : Skladnik
    {
        public SkladnikOpoznienie()
            : base(SkladnikTyp.Opoznienie)
        {
        }

        protected override bool DoDeserialize(BinaryReader reader)
        {
            return true;
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
        }
    }

    public class SkladnikWarunekWejsc : Skladnik
    {
        public SkladnikWarunekWejsc()
            : base(SkladnikTyp.WarunekWejsc)
        {
        }

        protected override bool DoDeserialize(BinaryReader reader)
        {
            return true;
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
        }
    }

    public class SkladnikWarunekMasy : Skladnik
    {
        public SkladnikWarunekMasy()
            : base(SkladnikTyp.WarunekMasy)
        {
        }

        protected override bool DoDeserialize(BinaryReader reader)
        {
            return true;
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
        }
    }

    public class SkladnikZeruj : Skladnik
    {
        /// <summary>
        /// This class maps to SkladnikTyp.ActionZeroing, whose name differs from the class name.
        /// </summary>
        public SkladnikZeruj()
            : base(SkladnikTyp.ActionZeroing)
        {
        }

        protected override bool DoDeserialize(BinaryReader reader)
        {
            return true;
        }

        protected override void DoSetValues(SequentialStringList reader)
        {
        }
    }
}
