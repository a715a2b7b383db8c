// Stand-in for DevComponents.DotNetBar (a commercial WinForms control suite, not served by any
// registry): thin subclasses of the WinForms controls with only the members this code uses.
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public class Office2007Form : Form
    {
    }

    public class ButtonX : Button
    {
    }

    public class PanelEx : Panel
    {
    }

    /// <summary>Background colours of a LabelX; BackColor2 is the end of a gradient.</summary>
    public class ElementStyle
    {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
    }

    public class LabelX : Label
    {
        private readonly ElementStyle backgroundStyle = new ElementStyle();

        public ElementStyle BackgroundStyle
        {
            get { return backgroundStyle; }
        }

        /// <summary>Horizontal alignment of the text, mapped onto Label.TextAlign.</summary>
        public StringAlignment TextAlignment
        {
            get
            {
                if (TextAlign == ContentAlignment.MiddleCenter) return StringAlignment.Center;
                return TextAlign == ContentAlignment.MiddleRight ? StringAlignment.Far : StringAlignment.Near;
            }
            set
            {
                TextAlign = value == StringAlignment.Center ? ContentAlignment.MiddleCenter
                    : value == StringAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
            }
        }
    }

    public static class MessageBoxEx
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }
    }
}

namespace DevComponents.DotNetBar.Controls
{
    /// <summary>Border settings of a TextBoxX; Class names a border style.</summary>
    public class BorderSettings
    {
        public string Class { get; set; }
    }

    public class TextBoxX : TextBox
    {
        private readonly BorderSettings border = new BorderSettings();

        public BorderSettings Border
        {
            get { return border; }
        }
    }

    public class DataGridViewX : DataGridView
    {
    }
}
