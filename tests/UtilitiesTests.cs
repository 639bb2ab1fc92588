/*
 * Checks two things in Utilities. The first is copying ISerializable settings to the clipboard and
 * pasting them back. The second is finding plug-in DLLs in folders beside the program, then
 * restoring their settings from bytes stored by Guid and saving them back.
 */
using System;
using System.Collections.Generic;
using Kofax.Eclipse.Base;
using Xunit;

namespace GALRANIA.Common.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void SettingsCopiedToTheClipboardPasteBack()
        {
            Utilities.ToClipboard(new TestSettings { Folder = @"C:\Export" });
            // The clipboard text carries a header, which this check finds by its heading string.
            Assert.Contains("DorreNia - Express Export Connector", Utilities.FromClipboard());
            // Pasting into a TestSettings instance returns a new object that holds the value read
            // back.
            TestSettings pasted = (TestSettings) Utilities.FromClipboard(new TestSettings());
            Assert.Equal(@"C:\Export", pasted.Folder);

            Utilities.ToClipboard("unrelated text");
            // Text without the header pastes as null.
            Assert.Null(Utilities.FromClipboard(new TestSettings()));
        }

        [Fact]
        public void ConnectorSettingsAreRestoredAndSaved()
        {
            TestPlugin.Install("ExportConnectors");
            // The folder holds exactly one plug-in, so exactly one ConnectorInfo is found.
            ConnectorInfo info = Assert.Single(Utilities.LoadConnectorInfo(""));
            Assert.Equal("Test plug-in", info.Name);
            Assert.Equal(TestPlugin.PluginId, info.Id);

            // The bytes stored under the connector's Guid are fed to its DeserializeSettings.
            // SerializeConnector then stores them again under its Id.
            IReleaseScript2 connector = Utilities.DeserializeConnector(info.Id,
                new Dictionary<Guid, byte[]> { { info.Id, new byte[] { 1, 2, 3 } } });
            IDictionary<Guid, byte[]> saved = new Dictionary<Guid, byte[]>();
            Utilities.SerializeConnector(connector, ref saved);
            Assert.Equal(new byte[] { 1, 2, 3 }, saved[info.Id]);

            Guid unknown = Guid.NewGuid();
            // An unknown Guid throws, and the message names the Guid.
            Exception error = Assert.Throws<Exception>(() => Utilities.LoadConnector(unknown));
            Assert.Equal("Export Connector not found: " + unknown, error.Message);
        }

        [Fact]
        public void ExporterSettingsAreRestoredAndSaved()
        {
            // The same DLL placed in Exporters is also loaded as an IExporter.
            TestPlugin.Install("Exporters");
            List<IExporter> exporters = Utilities.DeserializeExporters(
                new Dictionary<Guid, byte[]> { { TestPlugin.PluginId, new byte[] { 4, 5 } } });
            Assert.Equal("Test plug-in", Assert.Single(exporters).Name);

            IDictionary<Guid, byte[]> saved = new Dictionary<Guid, byte[]>();
            Utilities.SerializeExporters(exporters, saved);
            Assert.Equal(new byte[] { 4, 5 }, saved[TestPlugin.PluginId]);
        }
    }
}
