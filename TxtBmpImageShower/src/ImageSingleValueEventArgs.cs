/*
 * Event data carrying one public integer Value, which starts at zero.
 */
using System;

namespace TxtBmpImageShower
{
    public class ImageSingleValueEventArgs:EventArgs
    {
        public int Value = 0;
    }
}
