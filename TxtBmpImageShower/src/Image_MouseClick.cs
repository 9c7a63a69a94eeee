/*
 * Callback signature taking Windows Forms MouseEventArgs, which carry click position and button.
 */
using System.Windows.Forms;

namespace TxtBmpImageShower
{
    public delegate void Image_MouseClick(MouseEventArgs e);
}
