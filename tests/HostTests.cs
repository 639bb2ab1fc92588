/*
 * Checks the Utilities methods that depend on the machine and on what the host hands in. These
 * cover data, log and temp folders, path tags, directory copies and temp file names, the registry
 * lookup of the host installation, licence ids, the release-data dictionary, date parsing and
 * ranges, batch counts, unit conversions, and themes and image encoders. Each test first writes
 * what it needs to disk or to the registry, then compares the results with values it builds
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using Kofax.Eclipse.Base;
using Kofax.Eclipse.MainForm;
using Microsoft.Win32;
using Xunit;

namespace GALRANIA.Common.Tests
{
    // The Utilities jobs that rest on the machine and on what the host hands in.
    public class HostTests
    {
        [Fact]
        public void FoldersAndPaths()
        {
            // The data file is named after the connector with the .CBConnector extension and sits
            // in the data directory. Asking for these folders is expected to create them.
            string dataFile = Utilities.GetSpecialName(Utilities.SpecialName.ConnectorDataFileName, "TestConnector");
            string dataDirectory = Utilities.GetSpecialName(Utilities.SpecialName.ConnectorDataDirectory, "TestConnector");
            Assert.Equal(Path.Combine(dataDirectory, "TestConnector.CBConnector"), dataFile);
            Assert.True(Directory.Exists(dataDirectory));
            string log = Utilities.GetSpecialName(Utilities.SpecialName.ExportLogDirectory, "TestConnector");
            Assert.Equal(Path.Combine(dataDirectory, "Log"), log);
            Assert.True(Directory.Exists(log));
            // Each call gives a new temp folder whose parent folder is named after the connector,
            // as the inequality below shows.
            string setup = Utilities.GetSpecialName(Utilities.SpecialName.SetupTempDirectory, "TestConnector");
            Assert.True(Directory.Exists(setup));
            Assert.Equal("TestConnector", Path.GetFileName(Path.GetDirectoryName(setup)));
            Assert.NotEqual(setup, Utilities.GetSpecialName(Utilities.SpecialName.SetupTempDirectory, "TestConnector"));

            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DorreNia");
            // TagPath replaces a special-folder prefix with %FolderName%, and ExpandPathTag
            // reverses it. A path under no special folder comes back unchanged, and an unknown tag
            // throws.
            string tagged = Utilities.TagPath(path);
            Assert.Equal("%CommonApplicationData%" + Path.DirectorySeparatorChar + "DorreNia", tagged);
            Assert.Equal(path, Utilities.ExpandPathTag(tagged));
            Assert.Equal(@"D:\Scans", Utilities.TagPath(@"D:\Scans"));
            Assert.Throws<Exception>(() => Utilities.ExpandPathTag(@"%NoSuchFolder%\Scans"));

            string source = Path.Combine(setup, "Source");
            Directory.CreateDirectory(Path.Combine(source, "Sub"));
            File.WriteAllText(Path.Combine(source, "Sub", "000000002.tif"), "page");
            string copy = Path.Combine(setup, "Copy");
            // The copy includes subfolders and file contents.
            Utilities.CopyDirectory(source, copy);
            string copied = Path.Combine(copy, "Sub", "000000002.tif");
            Assert.Equal("page", File.ReadAllText(copied));

            int number = 3;
            // A trace with number 3: 000000002.tif already exists, so 000000001.tif comes back.
            Assert.Equal(Path.Combine(copy, "Sub", "000000001.tif"), Utilities.GetTempFileName(Path.Combine(copy, "Sub"), ref number, ".tif"));
            // The number is passed by ref, so it is reset to 3. With 000000001 and 000000000 also
            // present, no name is left and the call throws.
            number = 3;
            File.WriteAllText(Path.Combine(copy, "Sub", "000000001.tif"), "");
            File.WriteAllText(Path.Combine(copy, "Sub", "000000000.tif"), "");
            Assert.Equal("No temp file name available.",
                Assert.Throws<Exception>(() => Utilities.GetTempFileName(Path.Combine(copy, "Sub"), ref number, ".tif")).Message);

            Utilities.DeleteFile(copied);
            Assert.False(File.Exists(copied));
            Utilities.DeleteDirectory(setup);
            Assert.False(Directory.Exists(setup));
            // Each of these calls on /tmp is expected to throw.
            Assert.Throws<Exception>(() => Utilities.DeleteFile("/tmp"));
            Assert.Throws<Exception>(() => Utilities.DeleteDirectory("/tmp"));
            Assert.Throws<Exception>(() => Utilities.CreateDirectory("/tmp"));
        }

        [Fact]
        public void KofaxExpressInstallationIsFoundThroughTheRegistry()
        {
            // What the installer does: name the folder of KofaxExpress.exe.
            string folder = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
            // This writes the registry value that RegistryValue then reads. A key that does not
            // exist gives an empty string, not an error.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Kofax\Kofax Express"))
            {
                key.SetValue("ApplicationPath", folder);
            }

            Assert.Equal(folder, Utilities.RegistryValue(@"SOFTWARE\Kofax\Kofax Express", "ApplicationPath"));
            Assert.Equal(string.Empty, Utilities.RegistryValue(@"SOFTWARE\Kofax\Nothing", "ApplicationPath"));
            // The version check and the data folder path both rest on the host assembly found
            // through that registry value.
            Assert.True(Utilities.IsExpectedKofaxExpressVersion());
            Assert.Equal("3.2", Utilities.ExpressVer());
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                       @"Kofax\Kofax Express 3.2");
            Assert.Equal(data, Utilities.GetSpecialName(Utilities.SpecialName.ExpressDataDirectory, ""));
            Assert.Equal(Path.Combine(data, "App.AppProfile"),
                         Utilities.GetSpecialName(Utilities.SpecialName.ExpressAppProfileName, ""));
            // The assembly version is formatted with its third part in parentheses, as in 3.2(0).
            Assert.Equal("3.2(0)", Utilities.GetAssemblyVersion(typeof(MainForm)));
        }

        [Fact]
        public void LicenceIdAndNumberFormat()
        {
            // 5 characters; (ASCII code x position) % 26 of "12345": 23+22+23+0+5; checksum % 26 gives the letter.
            Assert.Equal("2A012345", Utilities.ExpressId("12345", "Desktop"));
            // A different edition string changes the prefix. An edition that is not recognized
            // throws.
            Assert.Equal("2E412345", Utilities.ExpressId("12345", "hv"));
            Assert.Equal("Unable to retrieve license information.",
                Assert.Throws<Exception>(() => Utilities.ExpressId("12345", "Gold")).Message);
            // Spaces and dashes are dropped, then the characters are regrouped in fives joined by
            // dashes, and the remainder makes a last short group.
            Assert.Equal("12345-67890-abcde-f", Utilities.Format("12345 67890-abcdef"));
        }

        [Fact]
        public void ReleaseDataSharedArea()
        {
            IDictionary<string, string> releaseData = new Dictionary<string, string>();
            // The first call stores the current time under CB_ExportDate in sortable "s" form.
            // Later calls parse the stored value and return it.
            DateTime date = Utilities.ExportDate(releaseData);
            Assert.Equal(date.ToString("s"), releaseData["CB_ExportDate"]);
            releaseData["CB_ExportDate"] = "2020-01-02T03:04:05";
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), Utilities.ExportDate(releaseData));

            // Ids count up for each kind, from 0.
            Assert.Equal("CB_Export_Pdf_0", Utilities.ExportId(releaseData, "Pdf"));
            Assert.Equal("CB_Export_Pdf_1", Utilities.ExportId(releaseData, "Pdf"));

            Assert.Null(Utilities.GetKey(releaseData, "Folder"));
            // The key is stored with the CB_Export_ prefix, and a second SetKey overwrites the
            // first value.
            Utilities.SetKey(releaseData, "Folder", "first");
            Utilities.SetKey(releaseData, "Folder", "second");
            Assert.Equal("second", Utilities.GetKey(releaseData, "Folder"));
            Assert.Equal("second", releaseData["CB_Export_Folder"]);
        }

        [Fact]
        public void CheckedValuesDatesAndRanges()
        {
            // A missing key, a null item and an index past the end each give an empty string.
            Assert.Equal(string.Empty, Utilities.GetValue(new Dictionary<string, string>(), "missing"));
            List<string> values = new List<string> { "a", null };
            Assert.Equal("a", Utilities.GetValue(values, 0));
            Assert.Equal(string.Empty, Utilities.GetValue(values, 1));
            Assert.Equal(string.Empty, Utilities.GetValue(values, 2));

            // Both supported formats give the same date. A wrong digit or a short string gives
            // "Invalid date.", and any other format gives its own message.
            Assert.Equal(new DateTime(2026, 12, 11), Utilities.ToDate("DD/MM/YYYY", "11/12/2026"));
            Assert.Equal(new DateTime(2026, 12, 11), Utilities.ToDate("YYYYMMDD", "20261211"));
            Assert.Equal("Invalid date.", Assert.Throws<Exception>(() => Utilities.ToDate("DD/MM/YYYY", "1x/12/2026")).Message);
            Assert.Equal("Invalid date.", Assert.Throws<Exception>(() => Utilities.ToDate("DD/MM/YYYY", "11/12")).Message);
            Assert.Equal("Unexpected date format.", Assert.Throws<Exception>(() => Utilities.ToDate("DD/MM", "11/12")).Message);

            // Both bounds are inclusive.
            Assert.True(Utilities.In(1, 1, 5) && Utilities.In(5, 1, 5));
            Assert.False(Utilities.In(0, 1, 5) || Utilities.In(6, 1, 5));
            Assert.Equal(3, Utilities.GetProperty("abc", "Length"));
        }

        [Fact]
        public void BatchCounts()
        {
            // Sheet numbers of the pages of two documents.
            IBatch batch = new TestBatch(new[] { 1, 1, 2 }, new[] { 3, 4 });
            // The documents have 3 and 2 pages, which gives 5 pages.
            Assert.Equal(5, Utilities.BatchPageCount(batch));
            // The result 4 is both the highest and the last sheet number here, so this case does
            // not tell the two apart.
            Assert.Equal(4, Utilities.BatchSheeNumber(batch));
        }

        [Fact]
        public void SizesInTheLocalUnit()
        {
            // The expected values follow the region. 5.086 cm becomes 5.09 in metric units, or
            // 2.00 inches since 5.086 / 2.54 ≈ 2.002. 2 local units become 2 cm, or 5.08 cm.
            bool metric = RegionInfo.CurrentRegion.IsMetric;
            Assert.Equal(metric ? 5.09m : 2.00m, Utilities.CmToLocal(5.086f));
            Assert.Equal(metric ? 2f : 5.08f, Utilities.LocalToCm(2m));
            Assert.Equal(metric ? string.Format("{0} x {1}", 5.08m, 2.54m) : string.Format("{0} x {1}", 2.00m, 1.00m),
                         Utilities.FormatSizeCm(new SizeF(5.08f, 2.54f)));

            using (Bitmap bitmap = new Bitmap(1, 1))
            {
                // The resolution is 200 dpi across and 100 dpi down. 10 cm is 3.937 inches, which
                // gives 787.4 and 393.7 pixels, and the expected 787 and 393 show the fraction
                // being dropped.
                bitmap.SetResolution(200, 100);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    Assert.Equal(787, Utilities.CmToPixelsH(graphics, 10));
                    Assert.Equal(393, Utilities.CmToPixelsV(graphics, 10));
                }
            }
        }

        [Fact]
        public void ThemesAndImageEncoders()
        {
            // Any existing assembly copied to this path serves as the theme file.
            string theme = Path.Combine(Application.StartupPath, "Themes", "Kofax Express", "Blue", "Blue.dll");
            Directory.CreateDirectory(Path.GetDirectoryName(theme));
            File.Copy(Path.Combine(Application.StartupPath, "Microsoft.Win32.Registry.dll"), theme, true);
            Utilities.SetThemeName("Blue");
            Assert.Equal("Blue", UserLookAndFeel.Default.SkinName);
            Assert.Equal(theme, SkinManager.Default.RegisteredAssemblies.Last().Location);
            // A missing theme throws FileNotFoundException and leaves the skin that was set
            // before.
            Assert.Throws<FileNotFoundException>(() => Utilities.SetThemeName("Missing"));
            Assert.Equal("Blue", UserLookAndFeel.Default.SkinName);

            Assert.Equal("image/png", Utilities.GetImageCodecInfo("image/png").MimeType);
            // An unknown MIME type throws rather than returning null.
            Assert.Throws<Exception>(() => Utilities.GetImageCodecInfo("image/none"));
        }

        /// <summary>
        /// Each int array is one document and holds the sheet numbers of its pages. Documents are
        /// numbered from 1, so GetDocument subtracts 1.
        /// </summary>
        class TestBatch : IBatch
        {
            readonly int[][] documents;

            internal TestBatch(params int[][] documents) { this.documents = documents; }

            public int FirstDocumentNumber { get { return 1; } }

            public int LastDocumentNumber { get { return documents.Length; } }

            public int DocumentCount { get { return documents.Length; } }

            public IDocument GetDocument(int documentNumber) { return new TestDocument(documents[documentNumber - 1]); }
        }

        class TestDocument : IDocument
        {
            readonly int[] sheets;

            internal TestDocument(int[] sheets) { this.sheets = sheets; }

            public int PageCount { get { return sheets.Length; } }

            /// <summary>
            /// Page numbers are also counted from 1.
            /// </summary>
            public IPage GetPage(int pageNumber) { return new TestPage { SheetNumber = sheets[pageNumber - 1] }; }
        }

        class TestPage : IPage
        {
            public int SheetNumber { get; set; }
        }
    }
}
