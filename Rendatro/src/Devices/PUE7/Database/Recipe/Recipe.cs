/*
 * Holds one recipe: an integer ID and an ordered list of Skladnik items. It converts that list to
 * and from two forms through the SequentialSerializer hooks: a binary stream and a flat
 * SequentialStringList. Both forms use the same layout, an item count followed by each item's own
 * data in list order, so reading must consume exactly what writing produced.
 */
using System.Collections.Generic;
using Rendatro.Streaming;
using System.IO;
using Rendatro.Communication.Localization;

namespace Rendatro.Devices.PUE7.Database.Recipe
{
    /// <summary>
    /// Receptura (recipe)
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class Recipe : SequentialSerializer
    {
        private List<Skladnik> skladniki;
        [DisplayNameEx("Skladniki")]
        [Sequential(2)]
        public List<Skladnik> Skladniki
        {
          get { return skladniki; }
          private set { skladniki = value; }
        }

        #region pID field and properties - ID

        int id;
        [Sequential(0)]
        [DisplayNameEx("ID")]
        public int ID
        {
            get { return id; }

            private set { id = value; }
        }

        #endregion

        /// <summary>
        /// The ID can be set only here, and the list always starts empty and non-null.
        /// </summary>
        public Recipe(int id)
        {
              ID = id;
              this.Skladniki = new List<Skladnik>();
        }

        #region SequentialSerializer Members

        protected override void DoSerialize(BinaryWriter writer)
        {
            // The count is written as a 16-bit unsigned value, the same width DoDeserialize reads
            // back with ReadUInt16.
            ushort count = (ushort)Skladniki.Count;
            writer.Write(count);
            if (count == 0) return;

            foreach (Skladnik value in Skladniki)
            {
                value.Serialize(writer);
            }
        }

        protected override bool DoDeserialize(BinaryReader reader)
        {
            int count = reader.ReadUInt16();

            // Clearing first drops any earlier items and keeps the next line valid, because
            // List.Capacity throws when set below the current Count.
            Skladniki.Clear();
            Skladniki.Capacity = count;

            while (count-- > 0)
            {
                Skladniki.Add(Skladnik.CreateFromBinaryReader(reader));
            }

            return true;
        }


        protected override void DoSetValues(SequentialStringList reader)
        {
            // The count is the first string taken from the list; non-numeric text makes int.Parse
            // throw, and a negative number makes the Capacity assignment throw.
            int count = int.Parse(reader.GetNext());

            Skladniki.Clear();
            Skladniki.Capacity = count;

            while (count-- > 0)
            {
                Skladniki.Add(Skladnik.CreateFromStringList(reader));
            }

        }

        protected override void DoGetValues(SequentialStringList writer)
        {
            writer.Add(Skladniki.Count.ToString());
            if (Skladniki.Count == 0) return;

            foreach (Skladnik value in Skladniki)
            {
                value.GetValues(writer);
            }
        }

        public override string ToString()
        {
            // Gives only the item count as text, for example "3" for a recipe with three items.
            return Skladniki.Count.ToString();
        }

        #endregion
    }
}
