/*
 * Checks that PUE7 records and recipe steps survive both their binary form (Serialize with Create
 * or Deserialize) and their string-array form (GetValues with SetValues). It also checks that each
 * step type can be built from its enum value and read back from its own bytes. Shorter byte arrays
 * from older terminals must still load, while an out-of-range date must fail. The output flag
 * objects on GoodsRecord must write single bits into the mask fields. Each test builds its own
 * records in memory, so the tests share no state and need no order.
 */
using System;
using System.IO;
using Rendatro.Devices.PUE7.Database;
using Rendatro.Devices.PUE7.Database.Recipe;
using Rendatro.Devices.PUE7.Synchronizer;
using Rendatro.Streaming;
using Xunit;

namespace Rendatro.Tests
{
    public class RecordTests
    {
        [Fact]
        public void RecipeWithStepsComesBackThroughBinaryAndStringForms()
        {
            // Steps go onto three of the four platforms. Platform3Recipe stays empty, so the
            // copies are also checked to keep an empty step list.
            var recipe = new RecipeRecord { ID = 3, Name = "bread", Code = "B1" };
            recipe.Platform1Recipe.Skladniki.Add(new SkladnikZeruj());
            recipe.Platform1Recipe.Skladniki.Add(new SkladnikUstawTare { Tare = 1.25 });
            recipe.Platform1Recipe.Skladniki.Add(new SkladnikDozujAuto());
            // Only two flags are set and the rest stay None, which the loop checks through Flag01
            // on each copy.
            var flags = new SkladnikUstawFlagi { Flag02 = SkladnikUstawFlagi.EOutState.D_1, Flag05 = SkladnikUstawFlagi.EOutState.D_0 };
            recipe.Platform2Recipe.Skladniki.Add(flags);
            recipe.Platform2Recipe.Skladniki.Add(new SkladnikWarunekMasy());
            recipe.Platform4Recipe.Skladniki.Add(new SkladnikPodajMase { IdTowaru = 9 });

            // Two copies are made by different paths: one from the serialized bytes, and one by
            // passing the string values into a blank record.
            RecipeRecord binary = RecipeRecord.Create(recipe.Serializer.Serialize());
            var text = new RecipeRecord();
            text.Serializer.SetValues(recipe.Serializer.GetValues());

            foreach (RecipeRecord copy in new[] { binary, text })
            {
                // Comparing the re-serialized bytes covers every field at once. The asserts after
                // it read steps by index, so both forms must keep the step order.
                Assert.Equal(recipe.Serializer.Serialize(), copy.Serializer.Serialize());
                Assert.Equal("bread", copy.Name);
                Assert.Equal(1.25, ((SkladnikUstawTare)copy.Platform1Recipe.Skladniki[1]).Tare);
                Assert.IsType<SkladnikDozujAuto>(copy.Platform1Recipe.Skladniki[2]);
                var copiedFlags = (SkladnikUstawFlagi)copy.Platform2Recipe.Skladniki[0];
                Assert.Equal(SkladnikUstawFlagi.EOutState.D_1, copiedFlags.Flag02);
                Assert.Equal(SkladnikUstawFlagi.EOutState.D_0, copiedFlags.Flag05);
                Assert.Equal(SkladnikUstawFlagi.EOutState.None, copiedFlags.Flag01);
                Assert.Empty(copy.Platform3Recipe.Skladniki);
            }
        }

        [Fact]
        public void EveryStepTypeIsCreatedAndUnknownOneRaisesIOException()
        {
            // Enum.GetValues lists every defined step type. A type that Create or
            // CreateFromBinaryReader does not handle makes this loop fail.
            foreach (SkladnikTyp typ in Enum.GetValues(typeof(SkladnikTyp)))
            {
                Skladnik step = Skladnik.Create(typ);
                Assert.Equal(typ, step.Type);
                // The reader sees only the step's own bytes, so the step type must be recoverable
                // from them alone.
                var reader = new BinaryReader(new MemoryStream(step.Serializer.Serialize()));
                Assert.IsType(step.GetType(), Skladnik.CreateFromBinaryReader(reader));
            }

            // A single byte of 200 is not read as any step, and the test expects an IOException
            // rather than a returned step.
            var unknown = new BinaryReader(new MemoryStream(new byte[] { 200 }));
            Assert.Throws<IOException>(() => Skladnik.CreateFromBinaryReader(unknown));
        }

        /// <summary>
        /// The same round trip runs for each listed type. Each needs a public parameterless
        /// constructor for Activator.CreateInstance and must derive from SequentialSerializer.
        /// </summary>
        [Theory]
        [InlineData(typeof(WeightRecord))]
        [InlineData(typeof(KTPControlRecord))]
        [InlineData(typeof(KTPAverageTaresRecord))]
        [InlineData(typeof(RecipeReportRecord))]
        [InlineData(typeof(GoodsRecord))]
        [InlineData(typeof(OperatorRecord))]
        [InlineData(typeof(LabelRecord))]
        [InlineData(typeof(PackageRecord))]
        [InlineData(typeof(ContractorRecord))]
        [InlineData(typeof(StockroomRecord))]
        [InlineData(typeof(UniversalVariableRecord))]
        [InlineData(typeof(Pue7Info))]
        [InlineData(typeof(Pue7Status))]
        public void EveryRecordTypeKeepsItsBinaryAndStringForms(Type type)
        {
            var record = (SequentialSerializer)Activator.CreateInstance(type);
            string[] values = record.Serializer.GetValues();
            // Fields that read "0" by default become "1". A field that the binary path drops or
            // misreads would then come back as 0 and fail the comparison. Other values, such as
            // empty strings, stay as they are.
            for (int i = 0; i < values.Length; i++)
                if (values[i] == "0")
                    values[i] = "1";
            record.Serializer.SetValues(values);

            var binary = (SequentialSerializer)Activator.CreateInstance(type);
            // Deserialize reports success through its bool result, so a false here means the bytes
            // were rejected before any value was compared.
            Assert.True(binary.Serializer.Deserialize(record.Serializer.Serialize()));
            Assert.Equal(values, binary.Serializer.GetValues());
        }

        [Fact]
        public void OlderTerminalRecordsWithoutTrailingFieldsDeserialize()
        {
            var goods = new GoodsRecord { id = 4, name = "salt", poprawkaKanal4 = 0.5 };
            byte[] full = goods.Serializer.Serialize();
            // Cutting the last 16 bytes imitates a shorter record. Create must still fill the
            // fields that lie before the cut.
            byte[] older = new byte[full.Length - 16];
            Array.Copy(full, older, older.Length);
            GoodsRecord copy = GoodsRecord.Create(older);
            Assert.Equal("salt", copy.name);
            Assert.Equal(0.5, copy.poprawkaKanal4);

            var status = new Pue7Status { masa = "1.000", idZlecenie = 8, NrSerii = "S1", BarcodeValue = "590" };
            full = status.Serializer.Serialize();
            // For the status, 12 bytes are cut. The earlier fields keep their values, while
            // BarcodeValue, expected in the missing tail, comes back null.
            older = new byte[full.Length - 12];
            Array.Copy(full, older, older.Length);
            Pue7Status oldStatus = Pue7Status.Create(older);
            Assert.Equal(8u, oldStatus.idZlecenie);
            Assert.Equal("S1", oldStatus.NrSerii);
            Assert.Null(oldStatus.BarcodeValue);

            // Only the date bytes are filled in. The test expects Create to throw
            // InvalidDataException instead of returning a WeightRecord.
            byte[] badDate = new byte[64];
            for (int i = 4; i < 11; i++)
                badDate[i] = 0xFF;
            badDate[11] = 0x3F; // ticks past DateTime.MaxValue
            Assert.Throws<InvalidDataException>(() => SequentialSerializer.Create<WeightRecord>(badDate));
        }

        [Fact]
        public void ScaleOutputsSetAndClearSingleBits()
        {
            // Each OutNN flag maps to bit NN-1 of its mask. Out03 gives 4 (bit 2), Out12 gives
            // 2048 (bit 11), and Out01 on the fast outputs gives 1.
            var goods = new GoodsRecord();
            goods.WyjscDozowania.Out03 = true;
            goods.WyjscDozowania.Out12 = true;
            goods.WyjscDozowaniaFast.Out01 = true;
            Assert.Equal(4 | 2048, goods.maskaWyjscDozowania);
            Assert.Equal(1, goods.maskaWyjscDozowaniaSzybkiego);
            // Clearing Out03 removes only its own bit, leaving the 2048 from Out12.
            goods.WyjscDozowania.Out03 = false;
            Assert.Equal(2048, goods.maskaWyjscDozowania);
            Assert.True(goods.WyjscDozowania.Out12);
            // ToString writes the twelve outputs as 0/1 characters with Out12 first, so only the
            // leading character is 1.
            Assert.Equal("100000000000", goods.WyjscDozowania.ToString());

            // Assigning the flag objects to another record must carry their bits into that
            // record's own mask fields, which the fast mask check confirms.
            var copy = new GoodsRecord();
            copy.WyjscDozowania = goods.WyjscDozowania;
            copy.WyjscDozowaniaFast = goods.WyjscDozowaniaFast;
            Assert.True(copy.WyjscDozowania.Out12);
            Assert.Equal(1, copy.maskaWyjscDozowaniaSzybkiego);
        }
    }
}
