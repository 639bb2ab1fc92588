// Stand-in for DevExpress.XtraEditors (not served by any registry): plain WinForms controls.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class TextEdit : TextBox
    {
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text)
        {
            // Unskinned here, unlike DevExpress.
            return MessageBox.Show(text);
        }
    }
}
