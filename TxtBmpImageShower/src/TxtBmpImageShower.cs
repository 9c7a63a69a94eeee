/*
 * Draws an LED-matrix preview of one message's image, which is held in the shared configuration
 * data. While the preview is stopped, the user can light or clear LEDs with the mouse. Each
 * message owns 512 bytes per row in the image arrays, and each byte packs 8 columns with the most
 * significant bit leftmost. Colour images combine one bit from each of the red, green and blue
 * arrays into an index into LedColors. Every paint renders into an off-screen bitmap, first the
 * grid and then the frame for the current moving mode. The effect counters are fields advanced by
 * the drawing code itself, so while moving, each repaint is one animation step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

using System.Windows.Forms;

namespace TxtBmpImageShower
{
    public partial class TxtBmpImageShower : UserControl
    {
        #region 用户定义的字段和几个事件

        /// <summary>
        /// Image length in LED columns. The MaxLen setter keeps it a multiple of 8, but the click
        /// handler also writes it directly, first from the message configuration and then during
        /// its rescan.
        /// </summary>
        private int _MaxLen = 0;    //图像显示的最大长度
        private bool showgrid = true;       //是否显示格线
        /// <summary>
        /// Only bounds how many vertical grid lines the paint handler draws; no other code here
        /// reads it.
        /// </summary>
        private int _BlockWidth = 512;
        private int _BlockHeight = 12;

        /// <summary>
        /// Pixel edge of one LED cell, recomputed by the BlockHeight setter. Cell (c, r) starts at
        /// (c * BlockSize, r * BlockSize), and an LED is drawn one pixel in with size BlockSize - 1
        /// so the grid line stays visible.
        /// </summary>
        private int BlockSize = 8;
        public BlockMode CurrentMode = BlockMode.Cycle;     //LED点的显示形状
        public MovingMode CurrentMovingMode = MovingMode.MovingStop;    //LED点的移动模式

        /// <summary>
        /// HMoveOffset is the horizontal scroll position in columns and grows by HMoveInterval per
        /// frame; the V pair does the same for rows. Both stop branches zero the intervals and
        /// offsets.
        /// </summary>
        public int HMoveInterval = 1;
        public int HMoveOffset = 0;
        public int VMoveInterval = 1;
        public int VMoveOffset = 0;
        /// <summary>
        /// First image column shown at the left edge while stopped. Editing, the stopped view and
        /// the grid's byte and preview markers all add it to the screen column.
        /// </summary>
        public int CurrentImageOffset = 0;
        /// <summary>
        /// Boundary row of the snow effect. It is reset to BlockHeight for colour images and
        /// BlockHeight - 1 for single-colour ones, because the two paths count down to different
        /// end values.
        /// </summary>
        public int CurrentRow = 0;

        /// <summary>
        /// How far the falling rows of the snow effect have descended in the current pile step.
        /// </summary>
        public int SnowCount = 0;
        /// <summary>
        /// Distance in columns of the split effect's curtain edges from the centre.
        /// </summary>
        private int SplitCount = 0;
        /// <summary>
        /// Snow phase flag: 1 while rows pile up from the bottom, 0 while the picture falls away.
        /// </summary>
        private int Piling = 1;
        /// <summary>
        /// First image column of the current animation frame. It grows by one frame width per paint
        /// and goes back to 0 after passing the message length.
        /// </summary>
        private int AnimationCount = 0;
        /// <summary>
        /// Laser state: LeserWidth is the column of the beam's edge, and LeserGrow is 1 while the
        /// shown part grows from the left, 0 while it shrinks.
        /// </summary>
        private int LeserWidth = 0;
        private int LeserGrow = 1;
        /// <summary>
        /// Flash toggle, flipped on each paint; pixels are drawn only on paints where it is 0.
        /// </summary>
        private int Pausing = 0;
        /// <summary>
        /// Phase of the border lamp, from 0 to PreviewLength. Only its value mod 3 decides where
        /// the dots sit.
        /// </summary>
        private int LoopStep = 0;
        /// <summary>
        /// Split phase flag: 1 while the curtain opens from the centre, 0 while it closes.
        /// </summary>
        private int CurtainOpening = 1;

        /// <summary>
        /// Width of the preview window in LED columns. Moving effects, the masking and the yellow
        /// grid markers all measure against it.
        /// </summary>
        private int _PreviewLength = 40;    //预览窗口LED点个数
        public bool IsColor = false;    //当前预览窗口是否为彩色
        public int MsgIndex = 0;    //当前图像索引
        /// <summary>
        /// When true, the next click only clears this flag and edits nothing.
        /// </summary>
        public bool Opening = false;    //判断是否为插入Point的半成品，再次点击则完成Point插入

        public event MaxLenChangeHandler ImageMaxLenChanged;

        public event ImageSizeChangeHandler ImageSizeChanged;

        public event Image_MouseClick ImageClick;

        #endregion

        #region User Define Filed

        /// <summary>
        /// Brushes made once in the constructor. ShowBrush paints single-colour LEDs, effect
        /// markers and the border lamp; MaskBrush covers the area right of the preview.
        /// </summary>
        private SolidBrush BackBrush = null;
        private SolidBrush ShowBrush = null;
        private SolidBrush MaskBrush = null;
        private Color BmpBackColor = Color.Gray;
        private Color BmpShowColor = Color.Red;

        /// <summary>
        /// The colour animation path writes its frame counter into this label, so it must be
        /// assigned before that mode is painted.
        /// </summary>
        public Label OuterLabel = null;

        /// <summary>
        /// Index bits are red 4, green 2 and blue 1, so red plus green gives 6, which is entry
        /// (255, 255, 0). Entry 0 is never drawn because the drawing code skips index 0.
        /// </summary>
        public Color[] LedColors = new Color[] { Color.FromArgb(0, 0, 0),
                                                Color.FromArgb(0, 0, 255),
                                                Color.FromArgb(0, 255, 0),
                                                Color.FromArgb(0, 255, 255),
                                                Color.FromArgb(255, 0, 0),
                                                Color.FromArgb(255, 0, 255),
                                                Color.FromArgb(255, 255, 0),
                                                Color.FromArgb(255, 255, 255)};
        /// <summary>
        /// One brush per LedColors entry, in the same order, filled in by the constructor.
        /// </summary>
        private SolidBrush[] LedBrushes = new SolidBrush[8];     //画出的LED数组颜色

        private int _ColorIndex = 0;

        /// <summary>
        /// Lit points of the image. Single-colour frames are drawn from this list rather than from
        /// the byte arrays. Clicks add or remove entries, and ClearImage empties it.
        /// </summary>
        public List<ConfigManager.PixelCordinate> PixelDrawDatas = null;

        #endregion

        public TxtBmpImageShower()
        {
            InitializeComponent();

            // Set after InitializeComponent; the paint handler also composes each frame in its own
            // bitmap before copying it to the screen.
            this.DoubleBuffered = true;

            BackBrush = new SolidBrush(BmpBackColor);
            ShowBrush = new SolidBrush(BmpShowColor);
            // Uses the system control colour so the masked area right of the preview blends with
            // the surrounding form.
            MaskBrush = new SolidBrush(SystemColors.Control);

            // Builds LedBrushes from LedColors index by index; both arrays hold 8 entries.
            for (int i = 0; i < LedBrushes.Length; ++i)
            {
                LedBrushes[i] = new SolidBrush(LedColors[i]);
            }
        }

        /// <summary>
        /// Public image length. Setting it rounds up to whole bytes of 8 columns and notifies
        /// ImageMaxLenChanged.
        /// </summary>
        public int MaxLen
        {
            get
            {
                return _MaxLen;
            }
            set
            {
                // Adding 7, then shifting right and back left by 3, rounds up to a multiple of 8:
                // 13 gives 20 >> 3 = 2, then 2 << 3 = 16, while 16 stays 16 and 0 stays 0.
                _MaxLen = (value + 0x07 >> 3 << 3);

                ImageSingleValueEventArgs e = new ImageSingleValueEventArgs();
                e.Value = _MaxLen;

                // Raised on every set, including a set to the unchanged value, and only when a
                // handler is attached.
                if (ImageMaxLenChanged != null)
                {
                    ImageMaxLenChanged(e);
                }
            }
        }

        public int PreviewLength
        {
            get { return _PreviewLength; }
            set 
            {
                _PreviewLength = value;

                // Refreshes only when stopped; in a moving mode the new width takes effect on the
                // next paint.
                if (CurrentMovingMode == MovingMode.MovingStop)
                {
                    this.Refresh();
                }
            }
        }
        /// <summary>
        /// Turning the grid on or off repaints at once.
        /// </summary>
        public bool ShowGrid
        {
            get
            {
                return showgrid;
            }
            set
            {
                showgrid = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Only stores the value. The grid picks it up on the next paint, and no repaint is
        /// requested here.
        /// </summary>
        public int BlockWidth
        {
            get
            {
                return _BlockWidth;
            }
            set
            {
                _BlockWidth = value;
            }
        }

        /// <summary>
        /// Setting the row count also picks the cell size that fits the control's height and
        /// reports the resulting grid size.
        /// </summary>
        public int BlockHeight
        {
            get
            {
                return _BlockHeight;
            }
            set
            {
                _BlockHeight = value;
                // Starts at 20 pixels and shrinks by 1 while that many rows would not fit, for at
                // most 16 steps, so the smallest result is 4. With Height 122 and 12 rows it stops
                // at 10, because 10 * 12 = 120 < 122.
                BlockSize = 20;
                for (int i = 0; i < 16; ++i)
                {
                    if (BlockSize * BlockHeight >= this.Height)
                    {
                        BlockSize -= 1;
                        continue;
                    }

                    break;
                }

                // Number of whole cells across the control; 579 pixels at 10 per cell gives 57. It
                // is reported as the width together with the row count.
                int leftwidthwithblocknum = this.Width / BlockSize;

                if (ImageSizeChanged != null)
                {
                    ImageSizeEventArgs args = new ImageSizeEventArgs();
                    args.Width = leftwidthwithblocknum;
                    args.Height = BlockHeight;

                    ImageSizeChanged(args);
                }

                // Repaints with the new cell size whether or not a handler is attached.
                this.Refresh();
            }
        }

        /// <summary>
        /// Colour index stored with each point the user places in colour mode. It is written into
        /// the point list and the configuration as a byte.
        /// </summary>
        public int ColorIndex 
        {
            get { return _ColorIndex; }
            set { _ColorIndex = value; }
        }

        #region 图像绘制区域

        ////////////////////////////////////////////////////////////////////////////////
        //Summery:
        //  此函数用于在客户区绘制字符串，并应用了双缓冲技术，不同于以前的清背景后再重开图像的方式
        //Input:
        //  e 落入客户区的绘制对象
        //Output:
        //  无
        //Return:
        //  void
        ////////////////////////////////////////////////////////////////////////////////
        void TxtBmpImageShower_Paint(object sender, PaintEventArgs e)
        {
            // The rectangle covers the whole control. recttangle is reused as the cell for every
            // LED drawn in this paint.
            Rectangle ClientRect = new Rectangle(0, 0, this.Width, this.Height);
            Rectangle recttangle = new Rectangle(0, 0, 0, 0);

            int vblocks = ClientRect.Height / BlockSize + 1;
            int hblocks = ClientRect.Width / BlockSize + 1;
            // Example: at 579 by 122 pixels with cells of 10, hblocks is 58 and vblocks 13, so the
            // buffer is 581 wide and, since 13 > 12 rows, 12 * 10 + 2 = 122 high. Width is capped
            // at 512 cells and height at BlockHeight cells.
            Bitmap bmpBuffer = new Bitmap(hblocks > 512 ? 512 * BlockSize + 1 : BlockSize * hblocks + 1, vblocks > BlockHeight ? BlockHeight * BlockSize + 2 : vblocks * BlockSize + 2);            //最终图像输出存储缓冲区，既要逐像素的情况下完全绘制格线，也要在使用预览列数宽度时画预览格线
            Graphics BufferGraphic = Graphics.FromImage(bmpBuffer);

            BufferGraphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            BufferGraphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            // Every frame starts from black, so only lit LEDs, grid and markers have to be drawn.
            BufferGraphic.Clear(Color.Black);

            // 画输出格线
            if (showgrid)
            {
                // Horizontal lines, one per row boundary, up to BlockHeight of them even if the
                // control is taller.
                for (int i = 0; i <= vblocks; ++i)
                {
                    if (i > BlockHeight)
                    {
                        break;
                    }
                    BufferGraphic.DrawLine(Pens.Gray,
                        new Point(0, i * BlockSize),
                        new Point((hblocks - 1) * BlockSize, i * BlockSize));
                }

                // Vertical lines up to BlockWidth. Special columns are drawn a second time in
                // other colours over the grey line.
                for (int i = 0; i <= hblocks; ++i)
                {
                    if (i > BlockWidth)
                    {
                        break;
                    }
                    BufferGraphic.DrawLine(Pens.Gray,
                        new Point(i * BlockSize, 0),
                        new Point(i * BlockSize, BlockHeight * BlockSize));

                    if (((i + CurrentImageOffset) % 8 == 0) && (i > 0))
                    {
                        BufferGraphic.DrawLine(Pens.AntiqueWhite,
                            new Point(i * BlockSize, 0),
                            new Point(i * BlockSize, BlockHeight * BlockSize));
                    }

                    // Yellow lines mark each multiple of PreviewLength in image columns. The check
                    // for a positive length keeps the modulo away from zero.
                    if ((PreviewLength > 0) && ((i + CurrentImageOffset) % PreviewLength == 0) && (i > 0))
                    {
                        BufferGraphic.DrawLine(Pens.Yellow,
                        new Point(i * BlockSize, 0),
                        new Point(i * BlockSize, BlockHeight * BlockSize));
                    }
                }
            }

            // One pixel smaller than the cell, so an LED drawn at cell + 1 leaves the grid line
            // visible.
            recttangle.Width = BlockSize - 1;
            recttangle.Height = BlockSize - 1;

            // Preview window in pixels, with 5 spare pixels across and 2 down. It is handed to the
            // drawing routines as DrawingRect, which may move it for this paint only.
            Rectangle PreviewArea = new Rectangle(0, 0, PreviewLength * BlockSize + 5, BlockHeight * BlockSize + 2);

            // Animation mode has its own branch. Every other mode goes through the border lamp and
            // then DrawPixels.
            if (CurrentMovingMode != MovingMode.MovingAnimation)
            {
                ////////////////////////////////////////////////////////////////////////////
                //因为只有一个消息缓冲区，当前预览窗口在一个控件上
                //要在此处将当前预览宽度以外的内容进行一次屏蔽
                if (CurrentMovingMode != MovingMode.MovingStop)
                    BufferGraphic.FillRectangle(MaskBrush, new Rectangle(PreviewLength * BlockSize, -1, (this.Width - (PreviewLength * BlockSize)), this.Height));

                //画跑灯效果
                DrawLoopLamp(BufferGraphic, recttangle, BlockHeight);

                ////////////////////////////////////////////////////////////////////////////
                //此处增加频闪效果，频闪根据两个开关决定是否进行频闪，（全局属性和报文属性）
                if (ConfigManager.GlobalManager.ConfigData != null)
                {
                    // When both the message's Flash flag and the global PreviewFlag are set,
                    // pixels are drawn only on every other paint. MsgIndex must be a valid index
                    // into MessageConfigDatas.
                    if ((ConfigManager.GlobalManager.ConfigData.MessageConfigDatas[MsgIndex].Flash) && (ConfigManager.GlobalManager.ConfigData.PreviewFlag))
                    {
                        // Toggled before the test, so with flashing on, paints alternate between
                        // drawing and skipping the pixels.
                        Pausing = (Pausing == 1) ? 0 : 1;
                        if (Pausing == 0)
                            DrawPixels(ClientRect, ref PreviewArea, ShowBrush, ref recttangle, BlockHeight, hblocks, BufferGraphic);
                    }
                    else
                        DrawPixels(ClientRect, ref PreviewArea, ShowBrush, ref recttangle, BlockHeight, hblocks, BufferGraphic);
                }
            }
            else if (ConfigManager.GlobalManager.ConfigData != null)
            {
                // Colour animation is drawn here directly. Single-colour animation is masked and
                // handed to DrawAnimation.
                if (IsColor)
                {
                    // Rounds the preview width up to whole bytes: 40 stays 40 and 45 becomes 48.
                    int MaxWidth = (PreviewLength >> 3 << 3) + ((PreviewLength % 8 > 0) ? 8 : 0);
                    // Frames are shown while the start column is within the message length. With
                    // length 96 and width 48, frames start at 0, 48 and 96; the next paint draws
                    // nothing and restarts at 0.
                    if (AnimationCount <= ConfigManager.GlobalManager.ConfigData.MessageConfigDatas[MsgIndex].MaxLen)
                    {
                        Rectangle rect = new Rectangle();
                        rect.X = AnimationCount * BlockSize;
                        rect.Y = 0;
                        rect.Width = MaxWidth * BlockSize;
                        rect.Height = BlockHeight * BlockSize;

                        // Writes the frame counter into OuterLabel, which must not be null on this
                        // path.
                        OuterLabel.Text = string.Format("AC:{0}\r\n", AnimationCount);

                        BufferGraphic.DrawRectangle(Pens.Pink, rect);

                        // The negative X offset moves image columns AnimationCount onward to the
                        // left edge of the buffer.
                        DrawLedFromRGBArray(BufferGraphic, rect, -rect.X, 0, 1);

                        AnimationCount += MaxWidth;
                    }
                    else
                        AnimationCount = 0;
                }
                else
                {
                    // Covers everything right of the preview, so only the frame's columns stay
                    // visible.
                    BufferGraphic.FillRectangle(MaskBrush, new Rectangle(PreviewLength * BlockSize, -1, (this.Width - (PreviewLength * BlockSize)), this.Height));
                    DrawAnimation(ref PreviewArea, ShowBrush, ref recttangle, BlockHeight, hblocks, BufferGraphic);
                }
            }

            // Copies the finished buffer in one call, then frees the graphics object and the
            // bitmap that were made for this paint.
            e.Graphics.DrawImage(bmpBuffer, 0, 0);
            BufferGraphic.Dispose();
            bmpBuffer.Dispose();
        }

        /// <summary>
        /// Draws one animation frame from the single-bit Picdata array, starting at image column
        /// AnimationCount, and advances AnimationCount for the next paint.
        /// </summary>
        void DrawAnimation(ref Rectangle DrawingRect, SolidBrush ShowBrush, ref Rectangle recttangle, int rows, int columns, Graphics BufferGraphic)
        {
            if (IsColor)       //彩色
            {
                if (AnimationCount <= ConfigManager.GlobalManager.ConfigData.MessageConfigDatas[MsgIndex].MaxLen)
                {
                    // Each message owns 512 byte columns per row, so its image starts at byte
                    // MsgIndex * 512.
                    int MsgOffset = MsgIndex * 512;
                    for (int i = 0; i < BlockHeight; ++i)
                    {
                        for (int j = 0; j < (PreviewLength >> 3); ++j)
                        {
                            //最后8位会增加屏蔽
                            for (int k = 7; k >= 0; --k)
                            {
                                // Bit k of byte j is image column j * 8 + (7 - k), so bit 7 is the
                                // byte's first column. The frame's first byte is AnimationCount /
                                // 8.
                                if ((ConfigManager.GlobalManager.ConfigData.Picdata[i, j + MsgOffset + AnimationCount / 8] & (0x01 << k)) != 0)
                                {
                                    recttangle.X = (j * 8 + (7 - k)) * BlockSize + 1;
                                    recttangle.Y = i * BlockSize + 1;

                                    if (CurrentMode == BlockMode.Cycle)
                                    {
                                        BufferGraphic.FillEllipse(ShowBrush, recttangle);
                                    }
                                    else if (CurrentMode == BlockMode.Rectangle)
                                    {
                                        BufferGraphic.FillRectangle(ShowBrush, recttangle);
                                    }

                                }
                            }
                        }
                    }

                    AnimationCount += PreviewLength;
                }
                else
                    AnimationCount = 0;
            }
            else
            {
                // The single-colour frame is 48 columns. This local hides the property, so the
                // preview length that the host set is left as it was.
                int PreviewLength = 48;
                // Whole-byte frame width, 48 here, which is also the step between frames.
                int MaxWidth = (PreviewLength >> 3 << 3) + ((PreviewLength % 8 > 0) ? 8 : 0);
                // Number of columns used in a partial last byte; 0 means the last byte is full.
                int MaxColumnCount = PreviewLength % 8;
                if (AnimationCount <= ConfigManager.GlobalManager.ConfigData.MessageConfigDatas[MsgIndex].MaxLen)
                {
                    int MsgOffset = MsgIndex * 512;
                    for (int i = 0; i < BlockHeight; ++i)
                    {
                        for (int j = 0; j < MaxWidth >> 3; ++j)
                        {
                            //最后8位会增加屏蔽
                            for (int k = 7; k >= 0; --k)
                            {
                                // In a partial last byte, stops once the bit's column within that
                                // byte reaches MaxColumnCount. For a width of 45 it would be 5, so
                                // only 5 of the last 8 columns are shown; with 48 the check never
                                // stops the loop.
                                if ((j == (MaxWidth >> 3) - 1) && (MaxColumnCount > 0) && ((8 - k) > MaxColumnCount))
                                    break;
                                if ((ConfigManager.GlobalManager.ConfigData.Picdata[i, j + MsgOffset + AnimationCount / 8] & (0x01 << k)) != 0)
                                {
                                    recttangle.X = (j * 8 + (7 - k)) * BlockSize + 1;
                                    recttangle.Y = i * BlockSize + 1;

                                    if (CurrentMode == BlockMode.Cycle)
                                    {
                                        BufferGraphic.FillEllipse(ShowBrush, recttangle);
                                    }
                                    else if (CurrentMode == BlockMode.Rectangle)
                                    {
                                        BufferGraphic.FillRectangle(ShowBrush, recttangle);
                                    }

                                }
                            }
                        }
                    }

                    // Frames step by 6 bytes. Once the start passes the message length, the next
                    // paint draws nothing and resets to 0.
                    AnimationCount += MaxWidth;
                }
                else
                    AnimationCount = 0;

            }
        }

        /// <summary>
        /// Draws one frame of the non-animation modes. Colour images are read from the red, green
        /// and blue arrays through DrawLedFromRGBArray, and each colour mode advances its own
        /// counters. Single-colour images advance the shared counters first, then place each
        /// PixelDrawDatas point by the mode's rule. DrawingRect is the paint handler's preview
        /// area, and recttangle is its reused LED cell.
        /// </summary>
        void DrawPixels(Rectangle ControlRect, ref Rectangle DrawingRect, SolidBrush ShowBrush, ref Rectangle recttangle, int rows, int columns, Graphics BufferGraphic)
        {
            if (IsColor)       //彩色
            {
                // Each case changes its counters once per paint, so the effect speed follows the
                // repaint rate.
                switch (CurrentMovingMode)
                {
                    // Stopping resets every effect counter. The next time any effect starts, it
                    // begins from its first step.
                    case MovingMode.MovingStop:
                        HMoveOffset = 0;
                        HMoveInterval = 0;
                        VMoveOffset = 0;
                        VMoveInterval = 0;
                        CurrentRow = BlockHeight;
                        SnowCount = 0;
                        SplitCount = 0;
                        Rectangle clientrect = ControlRect;
                        // Moves the visible range to start at CurrentImageOffset. The negative
                        // XOffset then draws those columns from the left edge.
                        int offset = CurrentImageOffset * BlockSize;
                        clientrect.Offset(offset, 0);
                        if (ConfigManager.GlobalManager.ConfigData == null)
                            break;
                        DrawLedFromRGBArray(BufferGraphic, clientrect, -offset, 0, 1);
                        LeserGrow = 1;
                        LeserWidth = 0;
                        Piling = 1;
                        CurtainOpening = 1;
                        break;
                    case MovingMode.MovingLeft:
                        // Moves the preview so its right edge is HMoveOffset cells. With cells of
                        // 10, PreviewLength 40 and HMoveOffset 10, image columns 0 to 9 are drawn
                        // at preview columns 30 to 39, so the image enters from the right.
                        DrawingRect.Offset(HMoveOffset * BlockSize - DrawingRect.Right, 0);
                        HMoveOffset += HMoveInterval;
                        // Right edge in cells, rounded up, taken before the offset just increased
                        // is used.
                        int left = DrawingRect.Right / BlockSize + (DrawingRect.Right % BlockSize > 0 ? 1 : 0);
                        DrawLedFromRGBArray(BufferGraphic, DrawingRect, (PreviewLength - left) * BlockSize, 0, 1);
                        // Restarts once the whole image has passed through and out of the preview.
                        if (HMoveOffset >= _MaxLen + PreviewLength)
                        {
                            HMoveOffset = 0;
                        }
                        break;
                    case MovingMode.MovingRight:

                        // With length 64, PreviewLength 40 and HMoveOffset 10, the window starts
                        // at image column 54 and is drawn from preview column 0. As the offset
                        // grows, the window slides back over the image and the content moves
                        // right.
                        DrawingRect.Offset(DrawingRect.X + (_MaxLen - HMoveOffset) * BlockSize, 0);
                        HMoveOffset += HMoveInterval;
                        int right = DrawingRect.X / BlockSize;
                        DrawLedFromRGBArray(BufferGraphic, DrawingRect, (-right) * BlockSize, 0, 1);

                        // Uses > where the left case uses >=, so the right movement runs one step
                        // longer before restarting.
                        if (HMoveOffset > _MaxLen + PreviewLength)
                        {
                            HMoveOffset = 0;
                        }

                        break;
                    case MovingMode.MovingTop:

                        // Places the window so that only rows 0 to VMoveOffset - 1 are read. The Y
                        // offset then draws them at the bottom: with 12 rows and VMoveOffset 5,
                        // rows 0 to 4 appear at rows 7 to 11.
                        DrawingRect.Offset(0, -DrawingRect.Height + (VMoveOffset) * BlockSize);
                        DrawLedFromRGBArray(BufferGraphic, DrawingRect, 0, (BlockHeight - VMoveOffset) * BlockSize, -1);

                        // After more than twice BlockHeight steps, 24 for 12 rows, the image has
                        // risen in and out, and the cycle restarts.
                        if (VMoveOffset > BlockHeight + BlockHeight)
                        {
                            VMoveOffset = 0;
                        }
                        VMoveOffset += VMoveInterval;
                        break;
                    case MovingMode.MovingBottom:

                        // The window's top becomes the first row to read, and minus Top draws that
                        // row at the top of the preview. With 12 rows and an offset of 3 before
                        // the increment, rows 9 onward appear from the top down.
                        DrawingRect.Offset(0, DrawingRect.Bottom - VMoveOffset * BlockSize);

                        VMoveOffset += VMoveInterval;
                        DrawLedFromRGBArray(BufferGraphic, DrawingRect, 0, -DrawingRect.Top, -1);

                        if (VMoveOffset > BlockHeight + BlockHeight)
                        {
                            VMoveOffset = 0;
                        }

                        break;
                    // No movement: draws the first PreviewLength columns of every row in place.
                    case MovingMode.None:
                        DrawLedFromRGBArray(BufferGraphic, DrawingRect, 0, 0, -1);
                        break;
                    case MovingMode.MovingSnow:
                        if (Piling == 1)
                        {
                            // Piling phase. Rows from CurrentRow down are already in place. Each
                            // row i above them is drawn alone at row 2i + SnowCount - 2 *
                            // CurrentRow; with CurrentRow 12 and SnowCount 5, row 11 is at row 3
                            // and row 10 at row 1.
                            DrawLedFromRGBArray(BufferGraphic, new Rectangle(0, CurrentRow * BlockSize, DrawingRect.Width, (BlockHeight - CurrentRow) * BlockSize), 0, 0, -1);
                            for (int i = 0; i < CurrentRow; ++i)
                            {
                                DrawLedFromRGBArray(BufferGraphic, new Rectangle(0, i * BlockSize, DrawingRect.Width, BlockSize), 0, (SnowCount - CurrentRow - (CurrentRow - i)) * BlockSize, -1);
                            }

                            // When the falling rows reach the pile, the pile grows by one row.
                            // When it reaches the top, the picture is complete and the fall-away
                            // phase starts.
                            if (SnowCount == CurrentRow)
                            {
                                CurrentRow -= 1;
                                SnowCount = SnowCount - 1 < 0 ? 0 : SnowCount - 1;

                                if (CurrentRow == 0)
                                {
                                    Piling = 0;
                                    CurrentRow = BlockHeight;
                                }
                            }
                            else
                                SnowCount++;
                        }
                        else
                        {
                            // Fall-away phase. Rows above CurrentRow stay in place.
                            DrawLedFromRGBArray(BufferGraphic, new Rectangle(0, 0, DrawingRect.Width, CurrentRow * BlockSize), 0, 0, -1);

                            for (int i = BlockHeight; i >= CurrentRow; --i)
                            {
                                // Row i from CurrentRow down is drawn at row 2i - CurrentRow + 1;
                                // with CurrentRow 6, row 6 moves to row 7 and row 8 to row 11.
                                // Rows with a negative index draw nothing.
                                DrawLedFromRGBArray(BufferGraphic, new Rectangle(0, i * BlockSize, DrawingRect.Width, BlockSize), 0, (i - CurrentRow + 1) * BlockSize, -1);
                            }

                            CurrentRow -= 1;
                            // CurrentRow runs down to -BlockHeight so the last rows can leave the
                            // bottom before piling restarts.
                            if (CurrentRow == -BlockHeight)
                            {
                                Piling = 1;
                                CurrentRow = BlockHeight;
                            }
                        }


                        break;
                    case MovingMode.MovingSplit:
                        // Half the preview, rounded up: 40 gives 20 and 41 gives 21.
                        int width = (PreviewLength + 1) / 2;
                        if (CurtainOpening == 1)
                        {
                            SplitCount++;
                            if (SplitCount >= width + 2)
                            {
                                // Blocks the thread running this paint for one second at the
                                // switch from opening to closing.
                                Thread.Sleep(1000);
                                SplitCount = 0;
                                CurtainOpening = 0;
                            }

                            // With width 20 and SplitCount 5, columns 15 to 24 are shown. The
                            // rectangle's Width is used as the end column because LeftorRight is
                            // -1.
                            DrawLedFromRGBArray(BufferGraphic, new Rectangle((width - SplitCount) * BlockSize, 0, ((width + SplitCount) < PreviewLength ? width + SplitCount : PreviewLength) * BlockSize, BlockSize * BlockHeight), 0, 0, -1);
                        }
                        else
                        {
                            // Closing shows the two outer parts, columns up to width - SplitCount
                            // - 1 and from width + SplitCount + 1 to the preview edge, so the
                            // hidden gap widens from the centre.
                            DrawLedFromRGBArray(BufferGraphic, new Rectangle(0, 0, (width - SplitCount) * BlockSize, BlockSize * BlockHeight), 0, 0, -1);
                            DrawLedFromRGBArray(BufferGraphic, new Rectangle(((width + SplitCount) < PreviewLength ? width + SplitCount + 1 : PreviewLength) * BlockSize, 0, PreviewLength * BlockSize, BlockSize * BlockHeight), 0, 0, -1);

                            SplitCount++;
                            if (SplitCount > width + 1)
                            {
                                SplitCount = 0;
                                CurtainOpening = 1;
                            }
                        }

                        // Draws the two curtain edges in every row. An edge past the preview is
                        // placed at column -1, outside the buffer.
                        for (int j = 0; j < BlockHeight; ++j)
                        {
                            if (CurrentMode == BlockMode.Cycle)
                            {
                                BufferGraphic.FillEllipse(ShowBrush, new Rectangle((width - SplitCount) * BlockSize, j * BlockSize, BlockSize, BlockSize));
                                BufferGraphic.FillEllipse(ShowBrush, new Rectangle(((width + SplitCount) < PreviewLength ? width + SplitCount : -1) * BlockSize, j * BlockSize, BlockSize, BlockSize));
                            }
                            else if (CurrentMode == BlockMode.Rectangle)
                            {
                                BufferGraphic.FillRectangle(ShowBrush, new Rectangle((width - SplitCount) * BlockSize, j * BlockSize, BlockSize, BlockSize));
                                BufferGraphic.FillRectangle(ShowBrush, new Rectangle(((width + SplitCount) < PreviewLength ? width + SplitCount : -1) * BlockSize, j * BlockSize, BlockSize, BlockSize));
                            }

                        }

                        break;
                    case MovingMode.MovingLaser:
                        int MsgOffset = MsgIndex * 512;
                        if (LeserGrow == 1)
                        {
                            // Growing: columns left of LeserWidth show the image. DrawLeser fills
                            // LeserWidth to the preview edge with each row's colour at column
                            // LeserWidth. With LeserWidth 10 and a preview of 40, that colour
                            // fills columns 10 to 39.
                            DrawLedFromRGBArray(BufferGraphic, new Rectangle(0, 0, LeserWidth * BlockSize, BlockSize * BlockHeight), 0, 0, -1);
                            DrawLeser(BufferGraphic, MsgOffset, LeserWidth, PreviewLength);
                            LeserWidth++;
                            if (LeserWidth == PreviewLength)
                            {
                                LeserWidth = 0;
                                LeserGrow = 0;
                            }
                        }
                        else
                        {
                            // Shrinking: columns from LeserWidth on show the image, and the beam
                            // fills columns 0 to LeserWidth - 1 with column LeserWidth's colours.
                            DrawLedFromRGBArray(BufferGraphic, new Rectangle(LeserWidth * BlockSize, 0, PreviewLength * BlockSize, BlockSize * BlockHeight), 0, 0, -1);
                            DrawLeser(BufferGraphic, MsgOffset, 0, LeserWidth);
                            LeserWidth++;
                            if (LeserWidth == PreviewLength)
                            {
                                LeserWidth = 0;
                                LeserGrow = 1;
                            }
                        }
                        break;
                }
            }
            else    //单色
            {
                // Centre column, rounded down, used by the single-colour split effect. The colour
                // path rounds up instead.
                int halfwidth = PreviewLength / 2;

                if (CurrentMovingMode == MovingMode.MovingStop)
                {
                    HMoveOffset = 0;
                    HMoveInterval = 0;
                    VMoveOffset = 0;
                    VMoveInterval = 0;
                    CurrentRow = BlockHeight - 1;
                    SnowCount = 0;
                    Piling = 1;
                    SplitCount = 0;
                    LeserWidth = 0;
                    LeserGrow = 1;
                    LoopStep = 0;
                    CurtainOpening = 1;
                }
                else
                {
                    // Both offsets advance on every moving frame, whichever mode is active. Only
                    // Left, Right, Top and Bottom read them.
                    HMoveOffset += HMoveInterval;
                    VMoveOffset += VMoveInterval;

                    if (CurrentMovingMode == MovingMode.MovingSnow)     //雪花效果比较特殊，其余情形都可以进行统一绘制,先画其余部分
                    {
                        if (Piling == 1)
                        {
                            // Same pile rule as the colour path, but counting to -1. Reaching -1
                            // pauses the thread for one second before the fall-away phase.
                            if (SnowCount == CurrentRow)
                            {
                                CurrentRow -= 1;
                                SnowCount = SnowCount - 1 > 0 ? SnowCount - 1 : 0;
                                if (CurrentRow == -1)
                                {
                                    Thread.Sleep(1000);
                                    Piling = 0;
                                    CurrentRow = BlockHeight - 1;
                                }
                            }
                            else
                                SnowCount++;
                        }
                        else
                        {
                            CurrentRow--;
                            // Fall-away ends at 1 - BlockHeight, then piling restarts from the
                            // bottom row.
                            if (CurrentRow == 1 - BlockHeight)
                            {
                                CurrentRow = BlockHeight - 1;
                                Piling = 1;
                            }
                        }
                    }   //MovingMode.MovingSnow
                    else if (CurrentMovingMode == MovingMode.MovingSplit)
                    {
                        if (CurtainOpening == 1)
                        {
                            // SplitCount climbs to PreviewLength / 2 and wraps to 0. On the step
                            // where it is at the top, the phase flips, and opening additionally
                            // pauses for one second.
                            if (SplitCount >= PreviewLength / 2)
                            {
                                CurtainOpening = 0;
                                Thread.Sleep(1000);
                            }

                            SplitCount = (SplitCount < (PreviewLength / 2)) ? SplitCount + 1 : 0;
                        }
                        else
                        {
                            if (SplitCount >= PreviewLength / 2)
                            {
                                CurtainOpening = 1;
                            }

                            SplitCount = (SplitCount < (PreviewLength / 2)) ? SplitCount + 1 : 0;
                        }

                        for (int i = 0; i < BlockHeight; ++i)
                        {
                            // Edge markers are skipped when the split equals the half width, which
                            // is the fully open or fully closed step.
                            if (halfwidth != SplitCount)
                            {
                                if (CurrentMode == BlockMode.Cycle)
                                {
                                    BufferGraphic.FillEllipse(ShowBrush, new Rectangle((halfwidth - SplitCount) * BlockSize, i * BlockSize, BlockSize, BlockSize));
                                    BufferGraphic.FillEllipse(ShowBrush, new Rectangle(((halfwidth + SplitCount) < PreviewLength ? halfwidth + SplitCount : -1) * BlockSize, i * BlockSize, BlockSize, BlockSize));
                                }
                                else if (CurrentMode == BlockMode.Rectangle)
                                {
                                    BufferGraphic.FillRectangle(ShowBrush, new Rectangle((halfwidth - SplitCount) * BlockSize, i * BlockSize, BlockSize, BlockSize));
                                    BufferGraphic.FillRectangle(ShowBrush, new Rectangle(((halfwidth + SplitCount) < PreviewLength ? halfwidth + SplitCount : -1) * BlockSize, i * BlockSize, BlockSize, BlockSize));
                                }

                            }

                        }

                    }  //MovingMode.MovingSplit
                    else if (CurrentMovingMode == MovingMode.MovingLaser)
                    {
                        // LeserWidth runs up to PreviewLength, then wraps to 0 and flips the
                        // phase. Only the end of growing pauses for one second.
                        LeserWidth++;
                        if (LeserGrow == 1)
                        {
                            if (LeserWidth == PreviewLength)
                            {
                                Thread.Sleep(1000);
                                LeserGrow = 0;
                                LeserWidth = 0;
                            }

                        }
                        else        //镜子变小
                        {
                            if (LeserWidth == PreviewLength)
                            {
                                LeserGrow = 1;
                                LeserWidth = 0;
                            }

                        }
                    }

                }

                //当移动点的移动轨迹已经记录时(只是预览，不参与逻辑判定)
                if (PixelDrawDatas != null)
                {
                    // Column relative to the preview for the point being placed. Its meaning
                    // depends on the mode.
                    int tempoffset = 0;
                    foreach (ConfigManager.PixelCordinate tempPoint in PixelDrawDatas)
                    {
                        // Default cell for the point. Modes without a case here, including Stop,
                        // keep it until the checks below.
                        recttangle.X = tempPoint.x * BlockSize + 1;
                        recttangle.Y = tempPoint.y * BlockSize + 1;

                        switch (CurrentMovingMode)
                        {
                            case MovingMode.MovingLeft:
                                // Matches the colour path: with PreviewLength 40 and HMoveOffset
                                // 10, the point in column 0 lands at column 30.
                                tempoffset = tempPoint.x - HMoveOffset + PreviewLength;
                                // The offset is reset while the list is being walked, so later
                                // points in the same frame are placed with 0.
                                if (HMoveOffset >= _MaxLen + PreviewLength)
                                {
                                    HMoveOffset = 0;
                                }
                                // Points more than PreviewLength columns away are skipped; the
                                // containment test below also needs the cell inside the preview.
                                if ((tempoffset < 0) || (tempoffset > PreviewLength))
                                    continue;
                                recttangle.X = tempoffset * BlockSize + 1;
                                break;
                            case MovingMode.MovingRight:
                                // With length 64 and HMoveOffset 10, the point in column 60 lands
                                // at column 6.
                                tempoffset = tempPoint.x + HMoveOffset - _MaxLen;
                                if (HMoveOffset >= _MaxLen + PreviewLength)
                                {
                                    HMoveOffset = 0;
                                }
                                if ((tempoffset < 0) || (tempoffset > PreviewLength))
                                    continue;
                                recttangle.X = tempoffset * BlockSize + 1;
                                break;
                            case MovingMode.MovingTop:
                                tempoffset = tempPoint.x - CurrentImageOffset;
                                if ((tempoffset < 0) || (tempoffset > PreviewLength))
                                    continue;
                                // rows is BlockHeight, so the movement repeats every 2 *
                                // BlockHeight steps. With 12 rows and VMoveOffset 5, a point in
                                // row y is drawn at row y + 7.
                                recttangle.Y = (tempPoint.y - VMoveOffset % (rows << 1) + rows) * BlockSize + 1;
                                recttangle.Offset(-CurrentImageOffset * BlockSize, 0);
                                break;
                            case MovingMode.MovingBottom:
                                tempoffset = tempPoint.x - CurrentImageOffset;
                                if ((tempoffset < 0) || (tempoffset > PreviewLength))
                                    continue;
                                // Mirror of the rising case: with 12 rows and VMoveOffset 5, row y
                                // is drawn at row y - 7.
                                recttangle.Y = (tempPoint.y + VMoveOffset % (rows << 1) - rows) * BlockSize + 1;
                                recttangle.Offset(-CurrentImageOffset * BlockSize, 0);
                                break;
                            case MovingMode.MovingSnow:
                                tempoffset = tempPoint.x - CurrentImageOffset;
                                if ((tempoffset < 0) || (tempoffset > PreviewLength))
                                    continue;

                                if (Piling == 1)
                                {
                                    // While piling, the point in the boundary row falls and is
                                    // drawn at row SnowCount.
                                    if (tempPoint.y == CurrentRow)
                                    {
                                        recttangle.Y = SnowCount * BlockSize + 1;
                                    }
                                    else if (tempPoint.y > CurrentRow)
                                    {
                                        recttangle.Offset(-CurrentImageOffset * BlockSize, 0);

                                    }
                                    else if (tempPoint.y < CurrentRow)
                                    {
                                        // Points above the boundary fall two rows per row of
                                        // distance ahead: with CurrentRow 8 and SnowCount 5, row 6
                                        // is drawn at row 1.
                                        recttangle.Y = (SnowCount - (CurrentRow - tempPoint.y) * 2) * BlockSize + 1;
                                    }
                                }
                                else
                                {
                                    // During fall-away, the boundary row moves down by one.
                                    if (tempPoint.y == CurrentRow)
                                    {
                                        recttangle.Y = (tempPoint.y + 1) * BlockSize + 1;
                                    }
                                    else if (tempPoint.y < CurrentRow)
                                    {
                                        recttangle.Offset(-CurrentImageOffset * BlockSize, 0);
                                    }
                                    else if (tempPoint.y > CurrentRow)
                                    {
                                        // Rows below the boundary move down by twice their
                                        // distance plus one: with CurrentRow 3, row 5 is drawn at
                                        // row 8.
                                        recttangle.Y = (CurrentRow + (tempPoint.y - CurrentRow) * 2 + 1) * BlockSize + 1;
                                    }
                                    else
                                        continue;
                                }

                                break;
                            case MovingMode.MovingSplit:
                                tempoffset = tempPoint.x - CurrentImageOffset;
                                if ((tempoffset < 0) || (tempoffset > PreviewLength))
                                {
                                    continue;
                                }

                                if (CurtainOpening == 1)
                                {
                                    // While opening, only points within SplitCount of the centre
                                    // are kept: with half width 20 and SplitCount 5, columns 15 to
                                    // 25.
                                    if ((tempPoint.x >= halfwidth - SplitCount) && (tempPoint.x <= halfwidth + SplitCount))
                                    {
                                        recttangle.Offset(-CurrentImageOffset * BlockSize, 0);
                                    }
                                    else
                                        continue;

                                }
                                else
                                {
                                    // While closing, only points at or beyond the edges are kept,
                                    // so the picture disappears from the centre outward.
                                    if ((tempPoint.x <= halfwidth - SplitCount) || (tempPoint.x >= halfwidth + SplitCount))
                                    {
                                        recttangle.Offset(-CurrentImageOffset * BlockSize, 0);
                                    }
                                    else
                                        continue;

                                }

                                break;
                            // Only shifted by the image offset; the preview containment test below
                            // still drops points outside it.
                            case MovingMode.MovingAnimation:    //动态不经过矫正,只是左移
                                recttangle.Offset(-CurrentImageOffset * BlockSize, 0);

                                break;
                            case MovingMode.MovingLaser:
                                tempoffset = tempPoint.x - CurrentImageOffset;
                                if ((tempoffset < 0) || (tempoffset > PreviewLength))
                                {
                                    continue;
                                }

                                // Growing keeps points up to the beam column, and shrinking keeps
                                // points from it on, matching the colour laser.
                                if (LeserGrow == 0)
                                {
                                    if (tempoffset < LeserWidth)
                                        continue;
                                }
                                else
                                {
                                    if (tempoffset > LeserWidth)
                                        continue;
                                }

                                break;
                        }

                        // In every moving mode, a point is drawn only if its whole cell lies
                        // inside the preview area.
                        if ((CurrentMovingMode != MovingMode.MovingStop) && (!(DrawingRect.Contains(recttangle))))
                            continue;

                        // When stopped, the point is shifted by CurrentImageOffset and kept only
                        // if it is on the control. With offset 16, image column 20 is drawn at
                        // column 4.
                        if (CurrentMovingMode == MovingMode.MovingStop)
                        {
                            recttangle.Offset(-CurrentImageOffset * BlockSize, 0);
                            if (!ControlRect.Contains(recttangle))
                                continue;
                        }

                        {
                            if (CurrentMode == BlockMode.Cycle)
                            {
                                BufferGraphic.FillEllipse(ShowBrush, recttangle);
                                if (CurrentMovingMode == MovingMode.MovingLaser)
                                {
                                    // A point on the beam column also paints the beam across its
                                    // row: growing fills columns x + 1 to PreviewLength - 1,
                                    // shrinking fills 0 to x - 1. With a preview of 40 and the
                                    // beam at 10 while growing, that is columns 11 to 39.
                                    if (tempPoint.x == LeserWidth)          //当Point在镜子的最边缘时
                                    {
                                        Rectangle EdgePoint = new Rectangle();

                                        for (int i = (LeserGrow == 1) ? tempPoint.x + 1 : 0; i < ((LeserGrow == 1) ? PreviewLength : tempPoint.x); ++i)
                                        {
                                            EdgePoint.Width = recttangle.Width;
                                            EdgePoint.Height = recttangle.Height;
                                            EdgePoint.X = i * BlockSize + 1;
                                            EdgePoint.Y = recttangle.Y;
                                            BufferGraphic.FillEllipse(ShowBrush, EdgePoint);
                                        }

                                    }
                                }
                            }
                            else if (CurrentMode == BlockMode.Rectangle)
                            {
                                BufferGraphic.FillRectangle(ShowBrush, recttangle);
                                if ((CurrentMovingMode == MovingMode.MovingLaser) && (tempPoint.x == LeserWidth))
                                {
                                    Rectangle tempLaser = new Rectangle();
                                    for (int i = (LeserGrow == 1) ? tempPoint.x + 1 : 0; i < ((LeserGrow == 1) ? PreviewLength : tempPoint.x); ++i)
                                    {

                                        tempLaser.Width = recttangle.Width;
                                        tempLaser.Height = recttangle.Height;
                                        tempLaser.X = i * BlockSize + 1;
                                        tempLaser.Y = recttangle.Y;
                                        BufferGraphic.FillRectangle(ShowBrush, tempLaser);
                                    }
                                }
                            }
                        }
                    }
                }


            }
        }

        /// <summary>
        /// Draws the laser beam. For each row, it reads the colour of image column LeserWidth and
        /// fills columns left to right - 1 with it, using full-size cells. Rows whose colour index
        /// is 0 get no beam.
        /// </summary>
        void DrawLeser(Graphics BufferGraphic, int MsgOffset, int left, int right)
        {
            Rectangle recttangle = new Rectangle();

            for (int i = 0; i < BlockHeight; ++i)
            {
                // Byte and bit for column LeserWidth within the message, with the leftmost column
                // in the high bit.
                int ColumnInByte = LeserWidth % 8;
                byte val = (byte)(0x01 << (7 - ColumnInByte));
                int PointColorIndex = 0;
                if ((ConfigManager.GlobalManager.ConfigData.PicReddata[i, MsgOffset + LeserWidth / 8] & val) == val)
                    PointColorIndex += 4;
                if ((ConfigManager.GlobalManager.ConfigData.PicGreendata[i, MsgOffset + LeserWidth / 8] & val) == val)
                    PointColorIndex += 2;
                if ((ConfigManager.GlobalManager.ConfigData.PicBluedata[i, MsgOffset + LeserWidth / 8] & val) == val)
                    PointColorIndex += 1;

                if (PointColorIndex > 0)
                {
                    for (int toffset = left; toffset < right; ++toffset)
                    {
                        recttangle.X = toffset * BlockSize + 1;
                        recttangle.Y = i * BlockSize + 1;
                        recttangle.Height = BlockSize;
                        recttangle.Width = BlockSize;

                        if (CurrentMode == BlockMode.Cycle)
                        {
                            BufferGraphic.FillEllipse(LedBrushes[PointColorIndex], recttangle);
                        }
                        else if (CurrentMode == BlockMode.Rectangle)
                        {
                            BufferGraphic.FillRectangle(LedBrushes[PointColorIndex], recttangle);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Draws colour LEDs for the cell range covered by DrawingRect, each moved by XOffset and
        /// YOffset pixels. When LeftorRight is -1, the rectangle's Width is the end pixel rather
        /// than its width: with X 150, Width 250 and cells of 10, columns 15 to 24 are drawn
        /// instead of 15 to 39.
        /// </summary>
        void DrawLedFromRGBArray(Graphics BufferGraphic, Rectangle DrawingRect, int XOffset, int YOffset, int LeftorRight)
        {
            int left = DrawingRect.X / BlockSize;
            int right = (LeftorRight == -1 ? DrawingRect.Width : DrawingRect.Right) / BlockSize;
            int top = DrawingRect.Y / BlockSize;
            int bottom = DrawingRect.Bottom / BlockSize;

            Rectangle recttangle = new Rectangle(0, 0, BlockSize - 1, BlockSize - 1);
            int MsgOffset = MsgIndex * 512;

            // Negative start cells are clamped to 0. Columns stop at 4096 and rows at BlockHeight,
            // so a window far outside the image reads nothing past those indices.
            for (int i = (left >= 0 ? left : 0); i < right && i <= 4096; ++i)
            {
                if (i < 0)
                    continue;
                // Column 10 is in byte 1 with mask 0x20, since it is bit 2 of that byte counted
                // from the left.
                int startpos = i / 8;
                int ColumnInByte = i % 8;
                byte val = (byte)(0x01 << (7 - ColumnInByte));

                for (int j = (top >= 0 ? top : 0); j < bottom && j <= BlockHeight; ++j)
                {
                    DrawOneLed(BufferGraphic, XOffset, YOffset, recttangle, MsgOffset, i, startpos, val, j);
                }
            }
        }

        /// <summary>
        /// Draws one colour LED. Its palette index is built from the three colour bits at the given
        /// byte and mask, and index 0 leaves the cell black.
        /// </summary>
        void DrawOneLed(Graphics BufferGraphic, int XOffset, int YOffset, Rectangle recttangle, int MsgOffset, int Column, int startpos, byte val, int Row)
        {
            // Red adds 4, green 2 and blue 1, so red plus blue gives 5, the LedColors entry (255,
            // 0, 255).
            int PointColorIndex = 0;
            if ((ConfigManager.GlobalManager.ConfigData.PicReddata[Row, MsgOffset + startpos] & val) == val)
                PointColorIndex += 4;
            if ((ConfigManager.GlobalManager.ConfigData.PicGreendata[Row, MsgOffset + startpos] & val) == val)
                PointColorIndex += 2;
            if ((ConfigManager.GlobalManager.ConfigData.PicBluedata[Row, MsgOffset + startpos] & val) == val)
                PointColorIndex += 1;

            if (PointColorIndex > 0)
            {
                // recttangle is a struct passed by value, so these assignments do not move the
                // caller's cell.
                recttangle.X = Column * BlockSize + 1 + XOffset;
                recttangle.Y = Row * BlockSize + 1 + YOffset;

                if (CurrentMode == BlockMode.Cycle)
                {
                    BufferGraphic.FillEllipse(LedBrushes[PointColorIndex], recttangle);
                }
                else if (CurrentMode == BlockMode.Rectangle)
                {
                    BufferGraphic.FillRectangle(LedBrushes[PointColorIndex], recttangle);
                }
            }
        }

        /// <summary>
        /// Draws a chase of dots around the preview border, three cells apart, always as circles.
        /// It runs only while moving, and only in the loop lamp mode or when the message's LoopLamp
        /// flag is set.
        /// </summary>
        void DrawLoopLamp(Graphics BufferGraphic, Rectangle rectangle, int rows)
        {
            if (CurrentMovingMode == MovingMode.MovingStop)        //非运动情况下不运动
                return;
            // In MovingLoopLamp mode the configuration is not read, so this path works with
            // ConfigData null.
            if ((CurrentMovingMode != MovingMode.MovingLoopLamp) && ((ConfigManager.GlobalManager.ConfigData == null) || (ConfigManager.GlobalManager.ConfigData.MessageConfigDatas[MsgIndex].LoopLamp == false)))        //运动时查看
                return;

            Rectangle recttangle = new Rectangle();

            if (LoopStep <= PreviewLength)
            {
                int wstep = 0, hstep = 0;

                // The starting row is LoopStep mod 3, so on each step the dots move one cell along
                // the border.
                wstep = LoopStep % 3;

                for (; wstep < rows; wstep += 3)
                {
                    recttangle.Width = rectangle.Width;
                    recttangle.Height = rectangle.Height;
                    recttangle.X = 1;
                    recttangle.Y = wstep * BlockSize + 1;

                    BufferGraphic.FillEllipse(ShowBrush, recttangle);
                }

                // Each side continues the count where the previous side stopped, keeping the
                // three-cell spacing around corners. With 12 rows, a preview of 40 and LoopStep 0:
                // the left column gets rows 0, 3, 6 and 9; row 11 gets columns 1 to 37; the right
                // column gets rows 11, 8, 5 and 2; row 0 gets columns 38 down to 2.
                hstep = wstep;
                wstep = hstep - (rows - 1);
                //绘制顶行的增加部分
                for (; wstep < PreviewLength; wstep += 3)
                {
                    recttangle.Width = rectangle.Width;
                    recttangle.Height = rectangle.Height;
                    recttangle.X = wstep * BlockSize;
                    recttangle.Y = (rows - 1) * BlockSize;

                    BufferGraphic.FillEllipse(ShowBrush, recttangle);
                }

                hstep = wstep;
                wstep = rows - (hstep - PreviewLength + 1);
                //绘制右侧一列的增加部分
                for (; wstep > 0; wstep -= 3)
                {
                    recttangle.Width = rectangle.Width;
                    recttangle.Height = rectangle.Height;
                    recttangle.X = (PreviewLength - 1) * BlockSize;
                    recttangle.Y = wstep * BlockSize + 1;

                    BufferGraphic.FillEllipse(ShowBrush, recttangle);
                }

                hstep = wstep;
                wstep = (PreviewLength - 1) + hstep;
                //绘制底部增加部分
                for (; wstep > 0; wstep -= 3)
                {
                    recttangle.Width = rectangle.Width;
                    recttangle.Height = rectangle.Height;
                    recttangle.X = wstep * BlockSize;
                    recttangle.Y = 0;

                    BufferGraphic.FillEllipse(ShowBrush, recttangle);
                }

            }

            // Wraps past the preview width: with 40 columns, step 41 becomes 1.
            LoopStep += 1;
            if (LoopStep > PreviewLength)
                LoopStep %= PreviewLength;
        }

        #endregion

        /// <summary>
        /// Erases the current message's image: all 512 of its bytes in every row, the point list
        /// and the length. It then repaints.
        /// </summary>
        public void ClearImage()
        {
            if (IsColor)
            {
                // Expects PixelDrawDatas to be non-null on the colour path; the single-colour path
                // below ignores any failure of Clear.
                PixelDrawDatas.Clear();
                // Goes through the property, so ImageMaxLenChanged reports 0.
                MaxLen = 0;

                // Colour images clear the single-bit array together with the three colour arrays,
                // so both drawing paths see an empty image.
                for (int j = 0; j < BlockHeight; ++j)
                {
                    for (int i = 0; i < 512; ++i)
                    {
                        ConfigManager.GlobalManager.ConfigData.Picdata[j, i + MsgIndex * 512] = 0;
                        ConfigManager.GlobalManager.ConfigData.PicReddata[j, i + MsgIndex * 512] = 0;           //红
                        ConfigManager.GlobalManager.ConfigData.PicGreendata[j, i + MsgIndex * 512] = 0;         //绿
                        ConfigManager.GlobalManager.ConfigData.PicBluedata[j, i + MsgIndex * 512] = 0;           //蓝
                    }
                }

                this.Refresh();
            }
            else
            {
                try
                {
                    PixelDrawDatas.Clear();
                }
                catch
                {
                }
                MaxLen = 0;

                for (int j = 0; j < BlockHeight; ++j)
                {
                    for (int i = MsgIndex * 512; i < MsgIndex * 512 + 512; ++i)
                    {

                        ConfigManager.GlobalManager.ConfigData.Picdata[j, i] = 0;
                    }
                }

                this.Refresh();
            }
        }

        ////////////////////////////////////////////////////////////////////////////////
        //Summery:
        //  单击客户区的当前方式下的绘图动作完成，将改变图片在内存中的值及字符串的值
        //Input:
        //  e 鼠标事件
        //Output:
        //  无
        //Return:
        //  void
        ////////////////////////////////////////////////////////////////////////////////
        void TxtBmpImageShower_MouseClick(object sender, MouseEventArgs e)
        {
            // Raised before any other check, so handlers see every click and every drag step,
            // including those in moving modes and those that change nothing.
            if (ImageClick != null)
            {
                ImageClick(e);
            }

            if (IsColor)
            {
                // Editing only happens while stopped and with a button pressed.
                if ((CurrentMovingMode != MovingMode.MovingStop) || (e.Button == MouseButtons.None))
                    return;

                // A pending Opening consumes exactly one click without editing.
                if (Opening == true)
                {
                    Opening = false;
                    return;
                }

                // Reloads the stored length straight into the field, without an event. The growth
                // and shrink checks then compare against the configuration's value.
                _MaxLen = ConfigManager.GlobalManager.ConfigData.MessageConfigDatas[MsgIndex].MaxLen;
                // With cells of 10, offset 16 and a click at (57, 33): screen column 5 is image
                // column 21, in row 3. That is byte 2 of the message, with mask 0x04.
                int putoncol = e.X / BlockSize;
                int putoncolwithoffset = putoncol + CurrentImageOffset;
                int PutOnRow = e.Y / BlockSize;

                // Clicks below the last row are ignored.
                if (PutOnRow >= BlockHeight)
                    return;

                int colindex = putoncolwithoffset / 8;
                int MsgOffset = MsgIndex * 512 + colindex;
                int ColumnInByte = putoncolwithoffset % 8;
                byte val = (byte)(0x01 << (7 - ColumnInByte));

                if ((PutOnRow < 0) || (putoncolwithoffset < 0))
                    return;

                // Length in whole bytes needed to include the clicked column: column 21 gives 24.
                // It tells whether the cell lies in the last byte of the current length.
                int RoundedLen = ((putoncolwithoffset + 1) / 8 + (((putoncolwithoffset + 1) % 8) > 0 ? 1 : 0)) * 8;
                if (e.Button == MouseButtons.Left)
                {
                    // Records the point with the current ColorIndex, sets the single-colour bit,
                    // and passes the point to the configuration for its colour data.
                    PixelDrawDatas.Add(new ConfigManager.PixelCordinate((short)putoncolwithoffset, (short)PutOnRow, (byte)ColorIndex));
                    ConfigManager.GlobalManager.ConfigData.Picdata[PutOnRow, MsgOffset] |= val;
                    ConfigManager.GlobalManager.ConfigData.InsertORModifyPoint(MsgIndex, putoncolwithoffset, PutOnRow, (byte)ColorIndex);

                    // Only grows the length. Going through the property rounds up, so column 21
                    // gives 24, and raises the event.
                    if (putoncolwithoffset > _MaxLen - 1)
                    {
                        MaxLen = putoncolwithoffset + 1;
                    }

                    // Repaints only the clicked cell plus one pixel for its grid lines.
                    this.Invalidate(new Rectangle(putoncol * BlockSize, PutOnRow * BlockSize, BlockSize + 1, BlockSize + 1));
                }
                else if (e.Button == MouseButtons.Right)
                {
                    // Right clicks act only on a lit cell; an unlit cell is left alone.
                    if ((ConfigManager.GlobalManager.ConfigData.Picdata[PutOnRow, MsgOffset] & val) != 0)
                    {

                        ConfigManager.GlobalManager.ConfigData.Picdata[PutOnRow, MsgOffset] &= (byte)~val;
                        ConfigManager.GlobalManager.ConfigData.DeletePoint(MsgIndex, putoncolwithoffset, PutOnRow);

                        // The length can only shrink when the cleared column lies in the last byte
                        // of the current length.
                        if (RoundedLen == _MaxLen)
                        {
                            _MaxLen = 0;
                            // Scans bytes from the clicked one back to the message start, and the
                            // first byte with a lit bit in any row sets the length to its index +
                            // 1 times 8. Clearing column 21 with length 24, when byte 1 still has
                            // a lit LED, gives 16; if nothing is lit, the length stays 0.
                            for (int i = MsgOffset; i >= MsgIndex * 512; --i)
                            {
                                for (int k = 0; k < BlockHeight; ++k)
                                {
                                    if (ConfigManager.GlobalManager.ConfigData.Picdata[k, i] != 0)
                                    {
                                        _MaxLen = (i - MsgIndex * 512 + 1) * 8;

                                        //找到就完全返回
                                        break;
                                    }
                                }

                                // The row loop's break only leaves the inner loop; this check ends
                                // the byte scan.
                                if (_MaxLen != 0)
                                {
                                    break;
                                }
                            }
                        }

                        // Reassigning through the property raises ImageMaxLenChanged with the new
                        // or unchanged length.
                        MaxLen = _MaxLen;

                        this.Invalidate(new Rectangle(putoncol * BlockSize, PutOnRow * BlockSize, BlockSize + 1, BlockSize + 1));
                    }
                    else
                        return;
                }
            }
            else    //单色图像
            {
                if ((CurrentMovingMode != MovingMode.MovingStop) || (e.Button == MouseButtons.None))
                    return;

                if (Opening == true)
                {
                    Opening = false;
                    return;
                }

                _MaxLen = ConfigManager.GlobalManager.ConfigData.MessageConfigDatas[MsgIndex].MaxLen;
                int putoncol = e.X / BlockSize;
                int putoncolwithoffset = putoncol + CurrentImageOffset;
                int PutOnRow = e.Y / BlockSize;

                if (PutOnRow >= BlockHeight)
                    return;

                int colindex = putoncolwithoffset / 8;
                int MsgOffset = MsgIndex * 512 + colindex;
                int ColumnInByte = putoncolwithoffset % 8;
                byte val = (byte)(0x01 << (7 - ColumnInByte));

                if ((PutOnRow < 0) || (putoncolwithoffset < 0))
                    return;

                int RoundedLen = ((putoncolwithoffset + 1) / 8 + (((putoncolwithoffset + 1) % 8) > 0 ? 1 : 0)) * 8;
                if (e.Button == MouseButtons.Left)
                {
                    // Single-colour left clicks act only on an unlit cell, so repeated clicks and
                    // drags over the same cell add no second entry.
                    if ((ConfigManager.GlobalManager.ConfigData.Picdata[PutOnRow, MsgOffset] & val) == 0)
                    {
                        // Single-colour points always carry colour 1.
                        PixelDrawDatas.Add(new ConfigManager.PixelCordinate((short)putoncolwithoffset, (short)PutOnRow, 1));
                        ConfigManager.GlobalManager.ConfigData.Picdata[PutOnRow, MsgOffset] |= val;

                        if (putoncolwithoffset > _MaxLen - 1)
                        {
                            MaxLen = putoncolwithoffset + 1;
                        }

                        this.Invalidate(new Rectangle(putoncol * BlockSize, PutOnRow * BlockSize, BlockSize + 1, BlockSize + 1));
                    }
                    else
                        return;

                }
                else if (e.Button == MouseButtons.Right)
                {
                    if ((ConfigManager.GlobalManager.ConfigData.Picdata[PutOnRow, MsgOffset] & val) != 0)
                    {

                        // Finds the entry to remove through PixelCordinate's equality, using the
                        // same coordinates and colour 1 that were added.
                        PixelDrawDatas.Remove(new ConfigManager.PixelCordinate((short)putoncolwithoffset, (short)PutOnRow, 1));
                        ConfigManager.GlobalManager.ConfigData.Picdata[PutOnRow, MsgOffset] &= (byte)~val;

                        if (RoundedLen == _MaxLen)
                        {
                            _MaxLen = 0;
                            for (int i = MsgOffset; i >= MsgIndex * 512; --i)
                            {
                                for (int k = 0; k < BlockHeight; ++k)
                                {
                                    if (ConfigManager.GlobalManager.ConfigData.Picdata[k, i] != 0)
                                    {
                                        _MaxLen = (i - MsgIndex * 512 + 1) * 8;

                                        //找到就完全返回
                                        break;
                                    }
                                }

                                if (_MaxLen != 0)
                                {
                                    break;
                                }
                            }
                        }

                        MaxLen = _MaxLen;

                        this.Invalidate(new Rectangle(putoncol * BlockSize, PutOnRow * BlockSize, BlockSize + 1, BlockSize + 1));
                    }
                    else
                        return;

                }
            }
        }

        ////////////////////////////////////////////////////////////////////////////////
        //Summery:
        //  把当前鼠标样式改为光标显示，并支持移动操作进方点单击像鼠标单击，解决某些情况下
        //  单击事件没有引发的问题
        //Input:
        //  e 鼠标事件
        //Output:
        //  无
        //Return:
        //  void
        ////////////////////////////////////////////////////////////////////////////////
        void TxtBmpImageShower_MouseMove(object sender, MouseEventArgs e)
        {
            // Shows the cross cursor only while stopped, when clicks can edit.
            if (CurrentMovingMode != MovingMode.MovingStop)
            {
                this.Cursor = Cursors.Arrow;
            }
            else
            {
                this.Cursor = Cursors.Cross;

                // Forwards every move with the left or right button held to the click handler.
                // Dragging therefore lights or clears each cell the pointer passes.
                if ((e.Button == MouseButtons.Left) || (e.Button == MouseButtons.Right))
                    TxtBmpImageShower_MouseClick(null, e);
            }
        }

        /// <summary>
        /// Resizing reassigns the row count so its setter picks a new cell size, raises
        /// ImageSizeChanged and repaints.
        /// </summary>
        void TxtBmpImageShower_SizeChanged(object sender, EventArgs e)
        {
            BlockHeight = _BlockHeight;
        }

        /// <summary>
        /// The Load handler does nothing.
        /// </summary>
        void TxtBmpImageShower_Load(object sender, EventArgs e)
        {
            return;
        }
    }
}
