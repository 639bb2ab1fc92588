/*
 * Checks EvaluateText through TestText in two parts. The first part is the round trip from
 * normalized tag text to the text the user sees, back again, and on to the evaluated value. The
 * second part is the option popup menu that UpdateMenu builds: how options are grouped, which
 * captions appear, what a click inserts, and the help tooltips. The index field names Customer and
 * Invoice name index values 1 and 2. Index value 3 is left with no name and no value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Xunit;

namespace GALRANIA.Common.Tests
{
    public class EvaluateTextTests
    {
        static readonly List<string> IndexFieldNames = new List<string> { "Customer", "Invoice" };

        [Fact]
        public void TagTextTurnsIntoWhatTheUserSeesAndIntoItsValue()
        {
            TestText text = new TestText(EvaluateText.Syntax.WindowsPath);
            // The menu and its handler are null here. The call is made only to apply the index
            // field names, which Localize needs in order to show {Customer} for <IndexValue1>.
            text.UpdateMenu(null, null, IndexFieldNames);

            // In normalized text, literal text sits in double quotes and tags stand bare. The
            // round trip gives back a backslash where this input had a slash.
            const string normalized = "\"In/\"<IndexValue1>\"_\"<Date>";
            string localized = text.Localize(normalized);
            Assert.Equal(@"In\{Customer}_{Date}", localized);
            Assert.Equal("\"In\\\"<IndexValue1>\"_\"<Date>", text.Normalize(localized));
            Assert.Equal(new[] { "<IndexValue1>", "<Date>" }, text.Tags(normalized));
            Assert.Equal(@"In\ACME_2026-12-11", text.FileName(localized));
            // A double quote typed by the user stays a literal character in the evaluated result.
            Assert.Equal("2026_a\"b", text.FileName("{Year}_a\"b"));

            // An unknown token fails already in Normalize. A path that ends in a separator fails
            // when it is evaluated.
            Assert.Throws<Exception>(() => text.Normalize("{Unknown}"));
            Assert.Throws<Exception>(() => text.FileName(@"In\{Customer}\"));
            // Index field 3 has no name and no value: it does not evaluate.
            Assert.Throws<Exception>(() => text.FileName("{IndexValue3}"));
        }

        [Fact]
        public void OptionMenuInsertsTheClickedOptionAndShowsItsHelp()
        {
            TestText text = new TestText(EvaluateText.Syntax.WindowsPath);
            BarManager manager = new BarManager();
            PopupMenu menu = new PopupMenu(manager);
            TextEdit edit = new TextEdit();
            // The handler passes the clicked item to UpdateText, which is expected to insert the
            // option's shown value into the edit.
            text.UpdateMenu(menu, (sender, e) => EvaluateText.UpdateText(edit, e.Item), IndexFieldNames);

            // Options that share a Menu collapse into one sub-item per menu name, in the order
            // they first appear.
            Assert.Equal(new[] { "Batch name", "\\", "Index", "More" }, menu.ItemLinks.Select(l => l.Item.Caption));
            // The option with id -1 and no tag gets no link of its own. It only sets BeginGroup on
            // the link that follows it.
            Assert.Equal(new[] { false, false, true, false }, menu.ItemLinks.Select(l => l.BeginGroup));
            BarSubItem index = (BarSubItem) menu.ItemLinks[2].Item;
            // Index captions come from the field names. Index value 3 has no name, so it gets no
            // entry.
            Assert.Equal(new[] { "Customer", "Invoice" }, index.ItemLinks.Select(l => l.Item.Caption));
            BarSubItem more = (BarSubItem) menu.ItemLinks[3].Item;
            // Year is the second link under More, after Date, inside its own "Date parts"
            // sub-menu.
            Assert.Equal("Year", ((BarSubItem) more.ItemLinks[1].Item).ItemLinks[0].Item.Caption);

            // Clicking the second index entry inserts its shown value, {Invoice}, not
            // {IndexValue2}.
            index.ItemLinks[1].Item.PerformClick();
            Assert.Equal("{Invoice}", edit.Text);

            // The first link's option has help text, so a visible tooltip form shows it. The index
            // option has no help, so the form is hidden again.
            EvaluateText.ToolTip(manager, menu.ItemLinks[0]);
            Assert.Contains(Application.OpenForms.Cast<Form>(), f => f.Visible && f.Text == "Name of the batch");
            EvaluateText.ToolTip(manager, index.ItemLinks[0]);
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Visible && f.Text == "Name of the batch");

            using (Form form = new Form())
            {
                Button button = new Button();
                Panel panel = new Panel();
                panel.Controls.Add(button);
                form.Controls.Add(panel);
                form.Show();
                // The button sits inside a panel on a shown form, and the menu is expected to be
                // visible after ShowMenu.
                Utilities.ShowMenu(form, button, menu);
                Assert.True(menu.Visible);
            }

            // Text syntax leaves the path separator out.
            PopupMenu textMenu = new PopupMenu(manager);
            new TestText(EvaluateText.Syntax.Text).UpdateMenu(textMenu, (sender, e) => { });
            // With Text syntax the backslash option is left out. No index field names are passed
            // here, and the Index menu is absent too.
            Assert.Equal(new[] { "Batch name", "More" }, textMenu.ItemLinks.Select(l => l.Item.Caption));

            // A sub-menu option opens its own menu when it comes first or under another menu.
            PopupMenu partsMenu = new PopupMenu(manager);
            new TestText(EvaluateText.Syntax.Text,
                new EvaluateOption(0, "Year", "<Year>", "{Year}", "", "More", "Date parts"),
                new EvaluateOption(0, "Date", "<Date>", "{Date}", "", "Dates", "Date parts")).UpdateMenu(partsMenu, (sender, e) => { });
            Assert.Equal(new[] { "More", "Dates" }, partsMenu.ItemLinks.Select(l => l.Item.Caption));
            // The second option's own menu is reached by the path Dates, then Date parts, then
            // Date.
            Assert.Equal("Date", ((BarSubItem) ((BarSubItem) partsMenu.ItemLinks[1].Item).ItemLinks[0].Item).ItemLinks[0].Item.Caption);

            TestText unknown = new TestText(EvaluateText.Syntax.Text,
                new EvaluateOption(0, "Unknown", "<Unknown>", "{Unknown}", ""));
            // OptionValue returns null for <Unknown>, so UpdateMenu throws. The message carries
            // the Label text.
            Exception error = Assert.Throws<Exception>(() => unknown.UpdateMenu(new PopupMenu(manager), (sender, e) => { }));
            Assert.Equal("Setup menu File name: option <Unknown> can't be evaluated", error.Message);
        }
    }
}
