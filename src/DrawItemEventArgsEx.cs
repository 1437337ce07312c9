/*
 * Describes how one owner-drawn list item is painted, carrying four per-item flags next to the
 * standard WinForms draw arguments. The flags only matter when the item is selected:
 * DrawBackground then chooses a fill colour from them instead of BackColor. The flags are fixed
 * when the object is built, so each item drawing gets its own instance.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Emi2
{
    public class DrawItemEventArgsEx : DrawItemEventArgs
    {
        private bool bookmarked;
        private bool hidden;
        private bool autodir;
        private bool shortcut;

        public DrawItemEventArgsEx(Graphics graphics, Font font, Rectangle rect, int index,
            DrawItemState state, Color foreColor, Color backColor,
                         bool bookmarked, bool hidden, bool autodir, bool shortcut)
            : base(graphics, font, rect, index, state, foreColor, backColor)
        {
            this.bookmarked = bookmarked;
            this.hidden = hidden;
            this.autodir = autodir;
            this.shortcut = shortcut;
        }

        /// <summary>
        /// Each later check replaces the brush, so the precedence is autodir over bookmarked over
        /// hidden over shortcut. For example, a selected item that is both hidden and bookmarked
        /// fills red. An unselected item always uses BackColor, whatever its flags.
        /// </summary>
        public override void DrawBackground()
        {
            Brush b = new SolidBrush(this.BackColor);

            if ((this.State & DrawItemState.Selected) != 0)
            {
                // the item is currently selected so paint the rect with the color of its state
                if (this.shortcut)
                {
                    // The brush being replaced is disposed first, so each switch leaves only one
                    // live brush.
                    b.Dispose();
                    b = new SolidBrush(Color.FromArgb(0, 64, 0));
                }
                if (this.hidden)
                {
                    b.Dispose();
                    b = new SolidBrush(Color.Gray);
                }
                if (this.bookmarked)
                {
                    b.Dispose();
                    b = new SolidBrush(Color.Red);
                }
                if (this.autodir)
                {
                    b.Dispose();
                    b = new SolidBrush(Color.Green);
                }
            }

            // using the brush object, fill the bounds for the item
            this.Graphics.FillRectangle(b, this.Bounds);

            // don't forget to dispose of your brush
            b.Dispose();
        }
    }

}
