/*
 * Checks IniFile reading, editing, change events and saving, including a save when the application
 * ends. It also checks the column metadata Manager reports for the PUE7 tables and the attribute
 * and directory-name helpers in Utils. The ini checks use temporary files, which finally blocks
 * delete along with the copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Rendatro.Devices.PUE7.Database;
using Rendatro.IO;
using Rendatro.Pue7;
using Xunit;

namespace Rendatro.Tests
{
    public class IniAndInfoTests
    {
        [Fact]
        public void IniFileParsesSetsAndSavesValues()
        {
            string path = Path.GetTempFileName();
            string copyPath = path + ".copy";
            try
            {
                // Lines starting with ";" or "//", blank lines and a line without "=" are skipped.
                // Spaces around "=" are trimmed.
                File.WriteAllLines(path, new[] { "; comment", "[Scale]", "// also a comment", "", "Address = 5", "Name=Main", "not a key" });
                var ini = new IniFile(path);
                // Section and key names match regardless of case.
                Assert.Equal("5", ini.Get("scale", "ADDRESS", "x"));
                Assert.Equal("x", ini.Get("Scale", "not a key", "x"));

                var changes = new List<IniFile.ChangedEventArgs>();
                ini.Changed += (sender, e) => changes.Add(e);
                ini.Set("Scale", "Port", "4001");
                ini.Set("Scale", "Address", "6");
                // Setting an empty value keeps the key, so reloading gives "" rather than the
                // default.
                ini.Set("Scale", "Name", "");
                // This value holds "=", brackets and CR LF, and it must read back unchanged after
                // Save and from the copy.
                ini["Text", "Value"] = "a=b [c]\r\nline";
                // Changed reports IsNew only for a key that did not exist. Address and Name
                // existed, so only Port and the key in the new Text section are new.
                Assert.Equal(new[] { true, false, false, true }, changes.Select(c => c.IsNew).ToArray());
                Assert.Equal("5", changes[1].OldValue);
                Assert.True(ini.IsChanged);

                Assert.True(ini.Save());
                var reloaded = new IniFile(path);
                Assert.Equal("6", reloaded.Get("Scale", "Address"));
                Assert.Equal("4001", reloaded["Scale", "Port"]);
                Assert.Equal("", reloaded.Get("Scale", "Name"));
                Assert.Equal("a=b [c]\r\nline", reloaded["Text", "Value"]);

                // SaveAs writes to the new path and returns an IniFile bound to that path.
                IniFile copy = reloaded.SaveAs(copyPath);
                Assert.Equal(copyPath, copy.Path);
                Assert.Equal("a=b [c]\r\nline", new IniFile(copyPath)["Text", "Value"]);
            }
            finally
            {
                File.Delete(path);
                File.Delete(copyPath);
            }
        }

        [Fact]
        public void SaveOnExitSavesWhenTheApplicationEnds()
        {
            string path = Path.GetTempFileName();
            try
            {
                // The third argument makes the file save itself when the application exits;
                // nothing here calls Save.
                var ini = new IniFile(path, "", true);
                ini.Set("Scale", "Port", "4001");
                var form = new System.Windows.Forms.Form();
                form.Shown += (sender, e) => form.Close();
                // Closing the form as soon as it is shown ends Application.Run, after which the
                // value is expected on disk.
                System.Windows.Forms.Application.Run(form);
                Assert.Equal("4001", new IniFile(path).Get("Scale", "Port"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ColumnInfoListsColumnsInSequentialOrder()
        {
            SequentialItem[] columns = Manager.GetColumnInfo(TablesForRead.Goods);
            // Goods has 33 columns whose Index runs 0 to 32 in order, and each column reports its
            // type code and full type name.
            Assert.Equal(33, columns.Length);
            Assert.Equal(new[] { "id", "name", "code", "codeEan13" }, columns.Take(4).Select(c => c.Name).ToArray());
            Assert.Equal(TypeCode.UInt32, columns[0].TypeCode);
            Assert.Equal("System.String", columns[1].TypeName);
            Assert.Equal(Enumerable.Range(0, 33), columns.Select(c => c.Index));

            // Looking a table up by its name string gives the same columns as looking it up by its
            // TablesForRead value.
            Assert.Equal(columns.Select(c => c.ToString()), Manager.GetColumnInfo("Goods").Select(c => c.ToString()));
            // Recipe column 6 reports the full name of the type of the Platform4Recipe property.
            Assert.Equal(typeof(RecipeRecord).GetProperty("Platform4Recipe").PropertyType.FullName,
                Manager.GetColumnInfo("Recipes")[6].TypeName);
        }

        [Fact]
        public void UtilsFindAttributesAndValidateDirectoryNames()
        {
            // HasAttribute works on an instance or on a type, and a null Type throws
            // ArgumentNullException.
            Assert.True(Rendatro.Pue7.Utils.HasAttribute<ReadOnlyAttribute>(new WeightRecord()));
            Assert.False(Rendatro.Pue7.Utils.HasAttribute<ReadOnlyAttribute>(new GoodsRecord()));
            Assert.True(Rendatro.Pue7.Utils.HasAttribute<TypeConverterAttribute>(typeof(ScaleOutputs)));
            Assert.Throws<ArgumentNullException>(() => Rendatro.Pue7.Utils.HasAttribute<ReadOnlyAttribute>((Type)null));

            Assert.True(Rendatro.Pue7.Utils.ValidateRealDirectoryName("Scale 1"));
            // Empty names and names containing a NUL character are rejected.
            Assert.False(Rendatro.Pue7.Utils.ValidateRealDirectoryName(""));
            Assert.False(Rendatro.Pue7.Utils.ValidateRealDirectoryName("bad\0name"));
        }
    }
}
