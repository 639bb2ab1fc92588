// Stand-in for DevExpress.Utils (not served by any registry): hints shown in a small window
// beside the pointer.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum ToolTipLocation
    {
        Default
    }

    public class SuperToolTip
    {
        public List<string> Items { get; } = new List<string>();
    }

    public class ToolTipControllerShowEventArgs : EventArgs
    {
        public ToolTipLocation ToolTipLocation { get; set; }
        public SuperToolTip SuperTip { get; set; }
    }

    public class ToolTipController
    {
        HintForm hint;

        /// <summary>
        /// This stub reads only the SuperTip lines, joined by line breaks, and ignores
        /// ToolTipLocation, which DevExpress uses to place the hint.
        /// </summary>
        public void ShowHint(ToolTipControllerShowEventArgs e)
        {
            if (hint == null) hint = new HintForm();
            hint.Text = string.Join(Environment.NewLine, e.SuperTip.Items);
            hint.Controls[0].Text = hint.Text;
            hint.Location = Cursor.Position + new Size(16, 16);
            hint.Show();
        }

        public void HideHint()
        {
            hint?.Hide();
        }

        class HintForm : Form
        {
            public HintForm()
            {
                FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.Manual;
                TopMost = true;
                AutoSize = true;
                AutoSizeMode = AutoSizeMode.GrowAndShrink;
                BackColor = SystemColors.Info;
                Controls.Add(new Label { AutoSize = true, Padding = new Padding(4) });
            }

            protected override bool ShowWithoutActivation => true;
        }
    }
}
