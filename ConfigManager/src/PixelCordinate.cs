/*
 * Holds one pixel's x and y position as shorts, plus a byte colour index.
 */
using System;

namespace ConfigManager
{
    [Serializable]
    public  struct PixelCordinate
    {
        public short x;
        public short y;
        public byte colorindex;
		public PixelCordinate(short xc,short yc,byte index)
		{
			x = xc;
			y = yc;
			colorindex=index;	
		}
		
    }
}
