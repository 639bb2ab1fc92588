// Example: a connector's file name setting, built from the option menu of GALRANIA.Common.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using GALRANIA.Common;

namespace Example
{
    // The caller's part: the options of a file name, and their values.
    class FileNameText : EvaluateText
    {
        internal static readonly List<string> IndexFieldNames = new List<string> { "Customer", "Invoice" };

        /// <summary>
        /// Each option is, in order, an id, menu text, tag, the value that stands for the tag in
        /// the user's text, help, and then optional menu and sub-menu names. The entry with id -1
        /// and no tag starts a new group. The "\\" entry has no tag, so it inserts its value as
        /// plain text.
        /// </summary>
        readonly EvaluateOption[] options =
        {
            new EvaluateOption(0, "Batch name", "<BatchName>", "{BatchName}", "The name of the batch."),
            new EvaluateOption(0, "Date", "<Date>", "{Date}", "The export date, as yyyy-MM-dd."),
            new EvaluateOption(0, "\\", "", "\\", "Starts a sub-folder."),
            new EvaluateOption(-1, "", "", "", ""),
            new EvaluateOption(0, "Index value 1", "<IndexValue1>", "{IndexValue1}", "The first index field.", "Index fields"),
            new EvaluateOption(0, "Index value 2", "<IndexValue2>", "{IndexValue2}", "The second index field.", "Index fields"),
            new EvaluateOption(0, "Computer name", "<ComputerName>", "{ComputerName}", "This computer's name.", "More"),
            new EvaluateOption(0, "Year", "<Year>", "{Year}", "The export year.", "More", "Date parts"),
            new EvaluateOption(0, "Month", "<Month>", "{Month}", "The export month, 01 to 12.", "More", "Date parts"),
        };

        /// <summary>
        /// Read on every OptionValue call, so each evaluation sees the form's current values.
        /// </summary>
        readonly MainForm form;

        internal FileNameText(MainForm form)
        {
            this.form = form;
        }

        internal override string Label() { return "File name"; }

        internal override EvaluateOption[] Options() { return options; }

        internal override Syntax SyntaxCheck() { return Syntax.WindowsPath; }

        /// <summary>
        /// Maps a tag to the text it yields now, for example "&lt;Month&gt;" in March gives "03"
        /// and "&lt;Date&gt;" gives the export day as yyyy-MM-dd. For "&lt;IndexValue2&gt;",
        /// position 1 of IndexValues is looked up, and allowAllFields goes on to GetValue
        /// unchanged.
        /// </summary>
        internal override string OptionValue(string tag, bool allowAllFields)
        {
            switch (tag)
            {
                case "<BatchName>": return form.BatchName;
                case "<Date>": return form.ExportDate.ToString("yyyy-MM-dd");
                case "<Year>": return form.ExportDate.ToString("yyyy");
                case "<Month>": return form.ExportDate.ToString("MM");
                case "<ComputerName>": return Utilities.ComputerName;
                case "<IndexValue1>": return GetValue(form.IndexValues, 0, allowAllFields);
                case "<IndexValue2>": return GetValue(form.IndexValues, 1, allowAllFields);
            }
            // Any tag not listed above, including the empty tag of a literal or group entry,
            // yields null.
            return null;
        }

        /// <summary>
        /// The text is in the form that Localize produces, as the startup text in MainForm shows.
        /// Normalize turns it back into tags before Evaluate resolves them.
        /// </summary>
        internal string FileName(string localizedText)
        {
            return Evaluate(Normalize(localizedText));
        }
    }

    class MainForm : Form
    {
        /// <summary>
        /// Sample values for OptionValue. ExportDate is fixed to the day the form was created, not
        /// read again at each evaluation.
        /// </summary>
        internal string BatchName { get; } = "Batch 001";
        internal DateTime ExportDate { get; } = DateTime.Today;
        internal List<string> IndexValues { get; } = new List<string> { "ACME", "INV-42" };

        readonly TextEdit textEdit = new TextEdit { Left = 10, Top = 10, Width = 300 };
        readonly Button insertButton = new Button { Text = "Insert", Left = 320, Top = 9 };
        readonly Label fileNameLabel = new Label { Left = 10, Top = 45, Width = 400 };

        MainForm()
        {
            Text = "File name";
            Width = 440;
            Height = 120;
            Controls.AddRange(new Control[] { textEdit, insertButton, fileNameLabel });

            // Passing this form lets OptionValue read BatchName, ExportDate and IndexValues.
            FileNameText fileName = new FileNameText(this);
            BarManager barManager = new BarManager();
            PopupMenu popupMenu = new PopupMenu(barManager);
            // The menu is built once, from the options and the index field names. A click hands
            // the text edit and the clicked item to UpdateText.
            fileName.UpdateMenu(popupMenu, (sender, e) => EvaluateText.UpdateText(textEdit, e.Item),
                                FileNameText.IndexFieldNames);
            barManager.HighlightedLinkChanged += (sender, e) => EvaluateText.ToolTip(barManager, e.Link);
            insertButton.Click += (sender, e) => Utilities.ShowMenu(this, insertButton, popupMenu);

            // Each edit evaluates the file name again. Any exception from FileName becomes the
            // label's text, so a bad entry shows its message instead of escaping the event
            // handler.
            textEdit.TextChanged += (sender, e) =>
            {
                try
                {
                    fileNameLabel.Text = fileName.FileName(textEdit.Text);
                }
                catch (Exception error)
                {
                    fileNameLabel.Text = error.Message;
                }
            };
            // This is set only after the TextChanged handler is attached, so the label shows the
            // first file name at once instead of staying empty until the first edit.
            textEdit.Text = fileName.Localize("\"Scan_\"<IndexValue1>\"_\"<Date>");
        }

        /// <summary>
        /// WinForms needs a single-threaded apartment for things such as the clipboard and common
        /// dialogs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
