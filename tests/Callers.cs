// The callers' part: what a connector hands in to GALRANIA.Common.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Kofax.Eclipse.Base;

namespace GALRANIA.Common.Tests
{
    /// <summary>
    /// An EvaluateText with a fixed syntax and a fixed option list. The default list has a tag, a
    /// literal separator, a group break, three index values, and options placed in a menu and a
    /// sub-menu, so each kind can be checked.
    /// </summary>
    class TestText : EvaluateText
    {
        readonly Syntax syntax;
        readonly EvaluateOption[] options;

        internal TestText(Syntax syntax, params EvaluateOption[] options)
        {
            this.syntax = syntax;
            // An empty params array selects the default list. Any options that are given replace
            // that list as a whole.
            this.options = options.Length > 0 ? options : new[]
            {
                new EvaluateOption(0, "Batch name", "<BatchName>", "{BatchName}", "Name of the batch"),
                new EvaluateOption(0, "\\", "", "\\", "Folder separator"),
                new EvaluateOption(-1, "", "", "", ""),
                new EvaluateOption(0, "Index value 1", "<IndexValue1>", "{IndexValue1}", "", "Index"),
                new EvaluateOption(0, "Index value 2", "<IndexValue2>", "{IndexValue2}", "", "Index"),
                new EvaluateOption(0, "Index value 3", "<IndexValue3>", "{IndexValue3}", "", "Index"),
                new EvaluateOption(0, "Date", "<Date>", "{Date}", "Export date", "More"),
                new EvaluateOption(0, "Year", "<Year>", "{Year}", "", "More", "Date parts"),
            };
        }

        internal override string Label() { return "File name"; }

        internal override EvaluateOption[] Options() { return options; }

        internal override Syntax SyntaxCheck() { return syntax; }

        /// <summary>
        /// Answers with fixed values for each tag. The index values come from a two-item list, so
        /// index value 3 falls past its end. An unknown tag returns null.
        /// </summary>
        internal override string OptionValue(string tag, bool allowAllFields)
        {
            List<string> indexValues = new List<string> { "ACME", "42" };
            switch (tag)
            {
                case "<BatchName>": return "Batch 7";
                case "<Date>": return "2026-12-11";
                case "<Year>": return "2026";
                case "<IndexValue1>": return GetValue(indexValues, 0, allowAllFields);
                case "<IndexValue2>": return GetValue(indexValues, 1, allowAllFields);
                case "<IndexValue3>": return GetValue(indexValues, 2, allowAllFields);
            }
            return null;
        }

        /// <summary>
        /// Normalize turns the user's {Value} tokens into tags, and Evaluate then replaces each tag
        /// with its OptionValue.
        /// </summary>
        internal string FileName(string localizedText) { return Evaluate(Normalize(localizedText)); }
    }

    /// <summary>
    /// Settings with one field, written as one line and read back as one line. Deserialize returns
    /// a new object and leaves this one unchanged.
    /// </summary>
    public class TestSettings : ISerializable
    {
        public string Folder = "";

        public string Label { get { return "Test settings"; } }

        public string TypeId { get { return "TestSettings"; } }

        void ISerializable.Serialize(Serializer serializer) { serializer.Write(Folder); }

        ISerializable ISerializable.Deserialize(Deserializer deserializer)
        {
            return new TestSettings { Folder = deserializer.Read() };
        }
    }

    // A plug-in that is both an export connector and an exporter; its settings are raw bytes.
    public class TestPlugin : IReleaseScript2, IExporter
    {
        internal static readonly Guid PluginId = new Guid("5d1c1e52-8f0a-4b7e-9a55-2f4f6c1d9e01");
        /// <summary>
        /// The array stays empty until DeserializeSettings runs, so SerializeSettings writes
        /// nothing before then.
        /// </summary>
        byte[] settings = new byte[0];

        public Guid Id { get { return PluginId; } }

        public string Name { get { return "Test plug-in"; } }

        public void SerializeSettings(Stream stream) { stream.Write(settings, 0, settings.Length); }

        /// <summary>
        /// Uses the stream's Length as the byte count, so the stream must support Length.
        /// </summary>
        public void DeserializeSettings(Stream stream) { settings = new BinaryReader(stream).ReadBytes((int) stream.Length); }

        // Put this assembly, as a plug-in DLL, in a folder beside the program.
        internal static void Install(string folder)
        {
            // The folder lies under the program's own folder. The copy overwrites an existing
            // file, so repeated runs can install again.
            string directory = Path.Combine(Application.StartupPath, folder);
            Directory.CreateDirectory(directory);
            File.Copy(Assembly.GetExecutingAssembly().Location, Path.Combine(directory, "TestPlugin.dll"), true);
        }
    }
}
