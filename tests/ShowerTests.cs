/*
 * Drives TxtBmpImageShower through Host, whose 579 x 122 control with 12 rows makes each dot cell
 * 10 pixels, and reads colours back from painted frames. The tests cover still drawing in one
 * colour and in colour, mouse drawing and erasing with its byte-aligned MaxLen, the cell size
 * chosen from the rows, the left, animation and laser effects, ClearImage and painting with no
 * configuration. Each paint of a moving effect is one frame, so successive Frame calls step the
 * effect.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ConfigManager;
using TxtBmpImageShower;
using Xunit;

public class ShowerTests
{
    static readonly Color Black = Color.FromArgb(0, 0, 0);
    static readonly Color Red = Color.FromArgb(255, 0, 0);
    static readonly Color Green = Color.FromArgb(0, 255, 0);

    [Fact]
    public void StoppedSingleColourDrawsPointsShiftedByOffset()
    {
        using (Host host = new Host(1))
        {
            // Card type 1 paints dots red; in the default block mode a dot does not reach its
            // cell's corner, while Rectangle below fills it.
            host.Config.MessageConfigDatas[0].DataList.Add(new PixelCordinate(3, 2, 1));
            Bitmap bmp = host.Frame();
            Assert.Equal(Red, Host.Cell(bmp, 3, 2));
            Assert.Equal(Black, Host.Cell(bmp, 3, 2, true));
            Assert.Equal(Black, Host.Cell(bmp, 4, 2));

            // An offset of 2 shifts the image two columns left: the dot at column 3 is painted at
            // column 1.
            host.Shower.CurrentImageOffset = 2;
            host.Shower.CurrentMode = BlockMode.Rectangle;
            bmp = host.Frame();
            Assert.Equal(Black, Host.Cell(bmp, 3, 2));
            Assert.Equal(Red, Host.Cell(bmp, 1, 2, true));
        }
    }

    [Fact]
    public void StoppedColourDrawsThePlanes()
    {
        using (Host host = new Host(4))
        {
            Assert.True(host.Shower.IsColor);
            // Colour 2 paints green and colour 5, red with blue, paints magenta.
            host.Config.InsertORModifyPoint(0, 5, 1, 2);
            host.Config.InsertORModifyPoint(0, 6, 1, 5);
            Bitmap bmp = host.Frame();
            Assert.Equal(Green, Host.Cell(bmp, 5, 1));
            Assert.Equal(Color.FromArgb(255, 0, 255), Host.Cell(bmp, 6, 1));
            Assert.Equal(Black, Host.Cell(bmp, 7, 1));
        }
    }

    [Fact]
    public void MouseDrawsAndErasesAndKeepsMaxLen()
    {
        using (Host host = new Host(1))
        {
            Shower shower = host.Shower;
            List<PixelCordinate> points = host.Config.MessageConfigDatas[0].DataList;
            int clicks = 0;
            shower.ImageClick += e => clicks++;

            // Column 12 is byte 1, bit 12 % 8 = 4, so mask 0x80 >> 4 = 0x08; MaxLen becomes the
            // end of that byte, (1 + 1) * 8 = 16, and ImageMaxLenChanged copies it into the
            // message.
            shower.Mouse(MouseButtons.Left, 12, 2);
            Assert.Equal(new[] { new PixelCordinate(12, 2, 1) }, points);
            Assert.Equal(0x08, host.Config.Picdata[2, 1]);
            Assert.Equal(16, shower.MaxLen);
            Assert.Equal(16, host.Config.MessageConfigDatas[0].MaxLen);
            Assert.Equal(Red, Host.Cell(host.Frame(), 12, 2));

            shower.Mouse(MouseButtons.Left, 20, 0);
            shower.Mouse(MouseButtons.Left, 21, 0, true);
            Assert.Equal(3, points.Count);
            // Columns 20 and 21 fall in byte 2, so MaxLen becomes 24.
            Assert.Equal(24, host.Config.MessageConfigDatas[0].MaxLen);

            // Erasing the last byte's dots finds the length again from what is left.
            shower.Mouse(MouseButtons.Right, 21, 0);
            // Column 20 still holds a dot in byte 2, so the length stays 24.
            Assert.Equal(24, shower.MaxLen);
            shower.Mouse(MouseButtons.Right, 20, 0, true);
            Assert.Equal(16, host.Config.MessageConfigDatas[0].MaxLen);
            Assert.Equal(new[] { new PixelCordinate(12, 2, 1) }, points);
            Assert.Equal(Black, Host.Cell(host.Frame(), 20, 0));

            // With Opening set, the next click only clears the flag; row 12 is past the last of
            // the 12 rows; in MovingLeft the mouse does not draw. So the points, Picdata[0, 3] for
            // column 30 and MaxLen stay unchanged, while eight of the nine mouse calls raised
            // ImageClick.
            shower.Opening = true;
            shower.Mouse(MouseButtons.Left, 30, 0);
            Assert.False(shower.Opening);
            shower.Mouse(MouseButtons.Left, 30, 12);
            shower.CurrentMovingMode = MovingMode.MovingLeft;
            shower.Mouse(MouseButtons.Left, 30, 0);
            shower.Mouse(MouseButtons.Left, 31, 0, true);
            Assert.Single(points);
            Assert.Equal(0, host.Config.Picdata[0, 3]);
            Assert.Equal(16, host.Config.MessageConfigDatas[0].MaxLen);
            Assert.Equal(8, clicks);
        }
    }

    [Fact]
    public void ColourClicksUseColorIndex()
    {
        using (Host host = new Host(4))
        {
            // Colour 4 is red alone: column 9 sets mask 0x80 >> 1 = 0x40 in byte 1 of the red
            // plane only.
            host.Shower.ColorIndex = 4;
            host.Shower.Mouse(MouseButtons.Left, 9, 3);
            Assert.Equal(0x40, host.Config.PicReddata[3, 1]);
            Assert.Equal(0, host.Config.PicGreendata[3, 1]);
            Assert.Equal(16, host.Config.MessageConfigDatas[0].MaxLen);
            Assert.Equal(Red, Host.Cell(host.Frame(), 9, 3));

            host.Shower.Mouse(MouseButtons.Right, 9, 3);
            Assert.Equal(0, host.Config.PicReddata[3, 1]);
            Assert.Equal(0, host.Config.Picdata[3, 1]);
            Assert.Equal(0, host.Config.MessageConfigDatas[0].MaxLen);
        }
    }

    [Fact]
    public void RowsPickTheDotSize()
    {
        using (Host host = new Host(1))
        {
            List<int[]> sizes = new List<int[]>();
            host.Shower.ImageSizeChanged += e => sizes.Add(new[] { e.Width, e.Height });

            // Setting BlockHeight to its current 12 still raises ImageSizeChanged: 122 / 12 gives
            // 10-pixel cells and 579 / 10 gives 57 columns; height 62 gives 5-pixel cells and 115
            // columns.
            host.Shower.BlockHeight = 12;
            host.Shower.Height = 62;
            Assert.Equal(new[] { new[] { 57, 12 }, new[] { 115, 12 } }, sizes);
        }
    }

    [Fact]
    public void MovingLeftEntersFromTheRightEdge()
    {
        using (Host host = new Host(1))
        {
            Shower shower = host.Shower;
            host.Config.MessageConfigDatas[0].DataList.Add(new PixelCordinate(0, 0, 1));
            host.Config.MessageConfigDatas[0].DataList.Add(new PixelCordinate(5, 1, 1));
            shower.CurrentMovingMode = MovingMode.MovingLeft;
            // With the preview 40 columns wide, the image enters at column 39 and moves one column
            // per frame; column 44 lies past the preview and shows the system control colour.
            shower.HMoveInterval = 1;

            Bitmap bmp = host.Frame();
            Assert.Equal(Red, Host.Cell(bmp, 39, 0));
            Color mask = Host.Cell(bmp, 44, 1);
            Assert.Equal(Color.FromArgb(SystemColors.Control.R, SystemColors.Control.G, SystemColors.Control.B), mask);

            bmp = host.Frame();
            Assert.Equal(Red, Host.Cell(bmp, 38, 0));
            Assert.Equal(Black, Host.Cell(bmp, 39, 0));
        }
    }

    [Fact]
    public void ColourAnimationShowsEachFrame()
    {
        using (Host host = new Host(4))
        {
            // MaxLen 48 takes the image past column 42, and each animation frame shows the next 40
            // columns: column 42 appears at 42 - 40 = 2 in the second frame, and column 1 is gone.
            host.Config.InsertORModifyPoint(0, 1, 0, 4);
            host.Config.InsertORModifyPoint(0, 42, 1, 2);
            host.Config.MessageConfigDatas[0].MaxLen = 48;
            host.Shower.OuterLabel = new Label();
            host.Shower.CurrentMovingMode = MovingMode.MovingAnimation;

            Assert.Equal(Red, Host.Cell(host.Frame(), 1, 0));
            Bitmap bmp = host.Frame();
            Assert.Equal(Green, Host.Cell(bmp, 2, 1));
            Assert.Equal(Black, Host.Cell(bmp, 1, 0));
        }
    }

    [Fact]
    public void ClearImageEmptiesOnlyThisMessage()
    {
        using (Host host = new Host(4))
        {
            host.Shower.MaxLen = 8;
            host.Config.MessageConfigDatas[0].DataList.Add(new PixelCordinate(1, 1, 7));
            host.Config.InsertORModifyPoint(0, 1, 11, 7);
            // The planes are filled at row 11 while the listed dot lies in row 1, so the clear
            // reaches bytes no listed dot names; the byte at 512, where message 1 starts, is left.
            host.Config.Picdata[11, 0] = 0x40;
            host.Config.PicReddata[11, 512] = 0x80;

            host.Shower.ClearImage();
            Assert.Empty(host.Config.MessageConfigDatas[0].DataList);
            Assert.Equal(0, host.Config.MessageConfigDatas[0].MaxLen);
            Assert.Equal(0, host.Config.Picdata[11, 0] | host.Config.PicReddata[11, 0] | host.Config.PicGreendata[11, 0] | host.Config.PicBluedata[11, 0]);
            Assert.Equal(0x80, host.Config.PicReddata[11, 512]);
        }
    }

    [Fact]
    public void SingleColourAnimationKeepsThePreviewLength()
    {
        using (Host host = new Host(1))
        {
            host.Shower.CurrentMovingMode = MovingMode.MovingAnimation;
            host.Shower.PreviewLength = 40;
            host.Frame();
            Assert.Equal(40, host.Shower.PreviewLength);
        }
    }

    [Fact]
    public void SquareLaserFillsOnlyTheBeamRow()
    {
        using (Host host = new Host(1))
        {
            // Row 2 has a dot in the beam column, so it is lit at column 5, right of the beam; row
            // 4 has none there and shows only its own dot at column 0.
            host.Config.MessageConfigDatas[0].DataList.Add(new PixelCordinate(1, 2, 1));
            host.Config.MessageConfigDatas[0].DataList.Add(new PixelCordinate(0, 4, 1));
            host.Shower.CurrentMode = BlockMode.Rectangle;
            host.Shower.CurrentMovingMode = MovingMode.MovingLaser;

            // The first frame moves the beam to column 1.
            Bitmap bmp = host.Frame();
            Assert.Equal(Red, Host.Cell(bmp, 0, 4));
            Assert.Equal(Red, Host.Cell(bmp, 5, 2));
            Assert.Equal(Black, Host.Cell(bmp, 5, 4));
        }
    }

    [Fact]
    public void MovingModesPaintWithoutConfiguration()
    {
        using (Host host = new Host(1))
        {
            // Paints both effects with GlobalManager.ConfigData cleared; the test passes as long
            // as painting does not throw.
            GlobalManager.ConfigData = null;
            host.Shower.CurrentMovingMode = MovingMode.MovingLeft;
            host.Frame();
            host.Shower.CurrentMovingMode = MovingMode.MovingAnimation;
            host.Frame();
        }
    }
}
