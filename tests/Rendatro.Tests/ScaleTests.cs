/*
 * Tests the scale registry in Manager.Scales, which is shared static state backed by a folder on
 * disk. Adding a scale writes its config file. Property changes are saved and are seen by a fresh
 * ScaleCollection over the same path. Remove deletes the scale's folder. Each test first removes
 * any scale left under its name, since an earlier run can leave one on disk.
 */
using System;
using System.IO;
using System.Linq;
using Rendatro.Devices.PUE7.Database;
using Rendatro.Pue7;
using Xunit;

namespace Rendatro.Tests
{
    public class ScaleTests
    {
        private const string NAME = "registry";

        [Fact]
        public void ScalesAreAddedSavedReloadedAndRemoved()
        {
            if (Manager.Scales.Contains(NAME))
                Manager.Scales.Remove(NAME);

            Scale scale = Manager.Scales.Add(NAME, 3, "Ethernet;127.0.0.1;4001");
            Assert.True(File.Exists(Path.Combine(Manager.Scales.Path, NAME, Scale.CONFIG_FILENAME)));
            Assert.Same(scale, Manager.Scales[NAME]);
            Assert.Same(scale, Manager.Scales[Manager.Scales.IndexOf(scale)]);
            Assert.Contains(NAME, Manager.Scales.GetNames());
            Assert.Equal(12, scale.Tables.Count);
            Assert.Equal(3, scale.ScaleAddress);

            // The valid string is saved. The invalid one that follows is ignored, so the reload
            // still shows localhost and port 5002.
            scale.ConnectionString = "Ethernet;localhost;5002";
            scale.ConnectionString = "not valid";
            scale.ScaleAddress = 7;

            // A new collection reads the configs from disk, so this checks that the setters wrote
            // the file and did not only change memory.
            var reloaded = new ScaleCollection(Manager.Scales.Path);
            Assert.Equal("Ethernet;localhost;5002", reloaded[NAME].ConnectionString);
            Assert.Equal(7, reloaded[NAME].ScaleAddress);

            Manager.Scales.Remove(NAME);
            Assert.False(Manager.Scales.Contains(scale));
            Assert.False(Directory.Exists(scale.Path));
        }

        [Fact]
        public void AddRejectsEmptyNameBadConnectionAndDuplicate()
        {
            if (Manager.Scales.Contains(NAME))
                Manager.Scales.Remove(NAME);

            Assert.Throws<ArgumentNullException>(() => Manager.Scales.Add("", 1, "Ethernet;127.0.0.1;4001"));
            Assert.Throws<ArgumentNullException>(() => Manager.Scales.Add(NAME, 1, null));
            Assert.Throws<ArgumentException>(() => Manager.Scales.Add(NAME, 1, "COM1"));
            // After the three rejected calls, a collection read from disk must not list the name,
            // so a failed Add leaves nothing that a reload would find.
            Assert.DoesNotContain(NAME, new ScaleCollection(Manager.Scales.Path).GetNames());

            Manager.Scales.Add(NAME, 1, "Ethernet;127.0.0.1;4001");
            try
            {
                // A second Add with an existing name is refused with ParamName "name", even when
                // the connection string differs.
                var ex = Assert.Throws<ArgumentException>(() => Manager.Scales.Add(NAME, 1, "Ethernet;127.0.0.1;4002"));
                Assert.Equal("name", ex.ParamName);
            }
            finally
            {
                Manager.Scales.Remove(NAME);
            }
        }
    }
}
