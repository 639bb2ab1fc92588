// Stand-in for Kofax Express 3.2, the host program that loads the export connectors (not served by
// any registry): the SDK types that GALRANIA.Common uses, and a main window that does nothing else.
using System;
using System.IO;
using System.Windows.Forms;

namespace Kofax.Eclipse.Base
{
    public interface IReleaseScript2
    {
        Guid Id { get; }
        string Name { get; }
        void SerializeSettings(Stream stream);
        void DeserializeSettings(Stream stream);
    }

    public interface IBatch
    {
        int FirstDocumentNumber { get; }
        int LastDocumentNumber { get; }
        int DocumentCount { get; }
        IDocument GetDocument(int documentNumber);
    }

    public interface IDocument
    {
        int PageCount { get; }
        IPage GetPage(int pageNumber);
    }

    public interface IPage
    {
        int SheetNumber { get; }
    }
}

namespace Kofax.Eclipse.MainForm
{
    public class MainForm : Form
    {
        public MainForm()
        {
            Text = "Kofax Express (stand-in)";
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
