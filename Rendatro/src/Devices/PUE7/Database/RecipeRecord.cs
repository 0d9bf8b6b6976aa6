/*
 * Holds one recipe entry: an ID, a name, a code and four nested Recipe objects numbered 1 to 4. It
 * moves them to and from two forms through the SequentialSerializer hooks. DoSerialize and
 * DoDeserialize handle a binary stream, and DoGetValues and DoSetValues handle a flat list of
 * strings. Each pair walks the same order, Name, Code, ID and then the four recipes, so the pairs
 * must change together. The recipes are created once in the constructor and filled in place during
 * reading, since their setters are private.
 */
using System.IO;

using Rendatro.Streaming;
using Rendatro.Communication.Localization;
using Rendatro.Devices.PUE7.Database.Recipe;

namespace Rendatro.Devices.PUE7.Database
{
    public class RecipeRecord : SequentialSerializer
    {
        uint id = 0;        
        string name = string.Empty;
        string code = string.Empty;

        Rendatro.Devices.PUE7.Database.Recipe.Recipe platform1Recipe;
        Rendatro.Devices.PUE7.Database.Recipe.Recipe platform2Recipe;
        Rendatro.Devices.PUE7.Database.Recipe.Recipe platform3Recipe;
        Rendatro.Devices.PUE7.Database.Recipe.Recipe platform4Recipe;

        /// <summary>
        /// Builds an empty record and fills it through the base Serializer. A false result becomes
        /// an InvalidDataException, so callers never receive a record whose read reported failure.
        /// </summary>
        public static RecipeRecord Create(byte[] input)
        {
            RecipeRecord record = new RecipeRecord();
            if (!record.Serializer.Deserialize(input))
                throw new InvalidDataException("Input can't be deserialized");
            return record;
        }

        /// <summary>
        /// The four recipes must exist before any read, because the Do* methods call into these
        /// instances rather than creating new ones. The number given to each matches its platform
        /// slot.
        /// </summary>
        public RecipeRecord()
        {
            this.Platform1Recipe = new Rendatro.Devices.PUE7.Database.Recipe.Recipe(1);
            this.Platform2Recipe = new Rendatro.Devices.PUE7.Database.Recipe.Recipe(2);
            this.Platform3Recipe = new Rendatro.Devices.PUE7.Database.Recipe.Recipe(3);

            this.Platform4Recipe = new Rendatro.Devices.PUE7.Database.Recipe.Recipe(4);
        }

        [DisplayNameEx("ID")]
        [Sequential(0)]
        public uint ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        [Sequential(1)]
        [DisplayNameEx("Name")]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        [Sequential(2)]
        [DisplayNameEx("Code")]
        public string Code
        {
            get { return this.code; }
            set { this.code = value; }
        }


        [DisplayNameEx("Platform1Recipe")]
        [Sequential(3)]
        public Rendatro.Devices.PUE7.Database.Recipe.Recipe Platform1Recipe
        {
            get
            {
                return platform1Recipe;
            }
            private set
            {
                platform1Recipe = value;
            }
        }


        [DisplayNameEx("Platform2Recipe")]
        [Sequential(4)]
        public Rendatro.Devices.PUE7.Database.Recipe.Recipe Platform2Recipe
        {
            get
            {
                return platform2Recipe;
            }
            private set
            {
                platform2Recipe = value;
            }
        }


        [Sequential(5)]
        [DisplayNameEx("Platform3Recipe")]
        public Rendatro.Devices.PUE7.Database.Recipe.Recipe Platform3Recipe
        {
            get
            {
                return platform3Recipe;
            }
            private set
            {
                platform3Recipe = value;
            }
        }

        [DisplayNameEx("Platform4Recipe")]
        [Sequential(6)]
        public Rendatro.Devices.PUE7.Database.Recipe.Recipe Platform4Recipe
        {
            get
            {
                return platform4Recipe;
            }
            private set
            {
                platform4Recipe = value;
            }
        }


        protected override void DoSerialize(BinaryWriter writer)
        {
            writer.Write(SequentialSerializer.SerializedString(this.Name));
            writer.Write(SequentialSerializer.SerializedString(this.Code));
            writer.Write(this.ID);


            this.Platform1Recipe.Serialize(writer);
            this.Platform2Recipe.Serialize(writer);
            this.Platform3Recipe.Serialize(writer);
            this.Platform4Recipe.Serialize(writer);


        }
        protected override bool DoDeserialize(BinaryReader reader)
        {
            // Fields are read in the order DoSerialize wrote them, Name, Code, then ID, not in the
            // order of the Sequential indices on the properties. Reading in any other order would
            // shift every later value.
            this.Name = reader.ReadString();
            this.Code = reader.ReadString();
            this.ID = reader.ReadUInt32();

            // Each recipe reads its own part of the stream, so they must be read in the same
            // platform order they were written.
            this.Platform1Recipe.Deserialize(reader);
            this.Platform2Recipe.Deserialize(reader);
            this.Platform3Recipe.Deserialize(reader);
            this.Platform4Recipe.Deserialize(reader);

            return true;
        }
        /// <summary>
        /// Produces one string per value in the same order as the binary form, with the ID as
        /// decimal text so that DoSetValues can parse it back.
        /// </summary>
        protected override void DoGetValues(SequentialStringList writer)
        {
            writer.Add(SequentialSerializer.SerializedString(this.Name));
            writer.Add(SequentialSerializer.SerializedString(this.Code));
            writer.Add(this.ID.ToString());
            this.Platform1Recipe.GetValues(writer);
            this.Platform2Recipe.GetValues(writer);
            this.Platform3Recipe.GetValues(writer);
            this.Platform4Recipe.GetValues(writer);
        }
        protected override void DoSetValues(SequentialStringList reader)
        {
            this.Name = reader.GetNext();
            this.Code = reader.GetNext();
            // uint.Parse throws on text that is not a plain non-negative number, for example "-1"
            // or "abc", and GetNext throws once the list runs out. A short or malformed list
            // therefore stops the load partway, with Name and Code already replaced.
            this.ID = uint.Parse(reader.GetNext());
            this.Platform1Recipe.SetValues(reader);
            this.Platform2Recipe.SetValues(reader);
            this.Platform3Recipe.SetValues(reader);
            this.Platform4Recipe.SetValues(reader);
        }
    }
}
