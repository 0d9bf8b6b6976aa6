/*
 * Checks how translations from the file beside the program relabel property names, enum values,
 * booleans and CSV headers. It also checks that a recipe step can hide its Type property. The
 * translations file and the UI culture are process-wide, so each test sets them and then restores
 * or deletes them.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Rendatro.Communication.Localization;
using Rendatro.Devices.PUE7.Database;
using Rendatro.Devices.PUE7.Database.Recipe;
using Rendatro.Pue7;
using Rendatro.Utils;
using Xunit;

namespace Rendatro.Tests
{
    public class LocalizationTests
    {
        private static readonly string TranslationsPath = Path.Combine(Application.StartupPath, AttributeLocalizer.TRANSLATIONS_FILENAME);

        [Fact]
        public void WithoutTranslationsTheKeysAreShown()
        {
            // With no translations file, every text falls back to its own key.
            File.Delete(TranslationsPath);
            const string name = "localization";
            // A scale left by an earlier run is removed first, so Add does not meet the same name.
            if (Manager.Scales.Contains(name))
                Manager.Scales.Remove(name);
            Table table = Manager.Scales.Add(name, 1, "Ethernet;127.0.0.1;4001").Tables[TablesForRead.UniversalVariables];
            try
            {
                table.Update();
                // Update writes the table to its CSV file, whose header holds the untranslated
                // column keys.
                Assert.Equal("id;wartosc;numer", File.ReadAllLines(table.CsvFileName)[0]);
            }
            finally
            {
                Manager.Scales.Remove(name);
            }
            Assert.Equal("codeEan13", TypeDescriptor.GetProperties(new GoodsRecord())["codeEan13"].DisplayName);
            Assert.Equal("Wjazd", TypeDescriptor.GetConverter(typeof(EDirection)).ConvertToString(EDirection.Wjazd));
        }

        [Fact]
        public void TranslationsOfTheCurrentCultureAreUsedBothWays()
        {
            CultureInfo previous = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("pl-PL");
            // Sections are named by language, so pl-PL reads "[pl]" and en-GB reads "[en]".
            File.WriteAllLines(TranslationsPath, new[] { "[pl]", "Wjazd = Wjazd na wage", "ErrorT1 = Blad T1", "ErrorT2 = Blad T2",
                "True = Tak", "False = Nie", "codeEan13 = Kod EAN", "[en]", "Wjazd = Entry" });
            try
            {
                Assert.Equal("Kod EAN", TypeDescriptor.GetProperties(new GoodsRecord())["codeEan13"].DisplayName);
                Assert.Equal("Entry", AttributeLocalizer.Localize(new CultureInfo("en-GB"), "Wjazd"));

                var direction = new LocalizedEnumConverter(typeof(EDirection));
                Assert.Equal("Wjazd na wage", direction.ConvertToString(EDirection.Wjazd));
                // A value with no entry keeps its own name.
                Assert.Equal("Wyjazd", direction.ConvertToString(EDirection.Wyjazd));
                Assert.Equal(EDirection.Wjazd, direction.ConvertFromString("Wjazd na wage"));

                var status = new LocalizedEnumConverter(typeof(EStatusKontroliKTP));
                var both = EStatusKontroliKTP.ErrorT1 | EStatusKontroliKTP.ErrorT2;
                // Flag values are joined with ", " and parse back to the combined value.
                // GetStandardValuesExclusive is false, so values outside the standard list are
                // allowed.
                Assert.Equal("Blad T1, Blad T2", status.ConvertToString(both));
                Assert.Equal(both, status.ConvertFromString("Blad T1, Blad T2"));
                Assert.False(status.GetStandardValuesExclusive(null));

                var boolean = new LocalizedBooleanConverter();
                Assert.Equal("Tak", boolean.ConvertToString(true));
                Assert.Equal(false, boolean.ConvertFromString("Nie"));
                // Parsing accepts the translated "Nie" and also the untranslated "True".
                Assert.Equal(true, boolean.ConvertFromString("True"));
            }
            finally
            {
                // Restoring in finally keeps a failed assertion from leaving pl-PL or the file
                // behind for later tests.
                Thread.CurrentThread.CurrentUICulture = previous;
                File.Delete(TranslationsPath);
            }
        }

        [Fact]
        public void StepTypeCanBeHiddenFromPropertyGrid()
        {
            var step = new SkladnikUstawTare();
            var browsable = new Attribute[] { BrowsableAttribute.Yes }; // as a PropertyGrid asks
            // SetTypeBrowsable changes only whether Type appears under the Browsable filter. Tare
            // stays visible, and the step's ToString is "ActionSetTare".
            Assert.NotNull(TypeDescriptor.GetProperties(step, browsable)["Type"]);
            step.SetTypeBrowsable(false);
            Assert.Null(TypeDescriptor.GetProperties(step, browsable)["Type"]);
            Assert.NotNull(TypeDescriptor.GetProperties(step, browsable)["Tare"]);
            step.SetTypeBrowsable(true);
            Assert.NotNull(TypeDescriptor.GetProperties(step, browsable)["Type"]);
            Assert.Equal("ActionSetTare", step.ToString());
        }
    }
}
