/*
 * Event data with public integer Width and Height fields, both starting at zero.
 */
using System;

namespace TxtBmpImageShower
{
    public class ImageSizeEventArgs:EventArgs
    {
        public int Width = 0;
        public int Height = 0;
    }
}
