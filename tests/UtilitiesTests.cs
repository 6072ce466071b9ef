/*
 * Tests for the utility helpers: XML save and load of Configuration, creating and recording
 * temporary files, and the WaitCursor scope that swaps the Windows Forms cursor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Rewinder.BO;
using Rewinder.Utilities;
using Xunit;

namespace Rewinder.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void ConfigurationIsSavedAndLoadedAsXml()
        {
            string path = Utility.GetTempFileName(".xml");
            var configuration = new Configuration { Interval = new TimeSpan(1, 30, 0), Folders = new List<string> { "/data/a", "/data/b" } };

            Utility.Save(configuration, path);
            string xml = File.ReadAllText(path);
            // The TimeSpan is written as an ISO 8601 duration, so 1 h 30 min becomes PT1H30M. Each
            // folder is written as a string element.
            Assert.Contains("<Interval>PT1H30M</Interval>", xml);
            Assert.Contains("<string>/data/a</string>", xml);
            Assert.Contains("<string>/data/b</string>", xml);

            var loaded = Utility.Load<Configuration>(path);
            Assert.Equal(configuration.Interval, loaded.Interval);
            Assert.Equal(configuration.Folders, loaded.Folders);

            // An empty Interval element loads as TimeSpan.Zero. The non-generic Load takes the
            // target type at run time.
            File.WriteAllText(path, "<Configuration><Interval /></Configuration>");
            Assert.Equal(TimeSpan.Zero, ((Configuration)Utility.Load(path, typeof(Configuration))).Interval);
        }

        [Fact]
        public void TemporaryFileHasTheExtensionAndIsListed()
        {
            string path = Utility.GetTempFileName(".xml");

            Assert.True(File.Exists(path));
            Assert.Equal(".xml", Path.GetExtension(path));
            // Each path that is handed out is also recorded in TemporaryFiles.
            Assert.Contains(path, Utility.TemporaryFiles);
        }

        [Fact]
        public void WaitCursorShowsTheWaitCursorInsideTheBlock()
        {
            Cursor.Current = Cursors.Hand;
            // Disposing the WaitCursor restores the cursor that was current before, here Hand.
            using (new WaitCursor())
            {
                Assert.Equal(Cursors.WaitCursor, Cursor.Current);
            }
            Assert.Equal(Cursors.Hand, Cursor.Current);
        }
    }
}
