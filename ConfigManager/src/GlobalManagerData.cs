/*
 * Keeps the device and message settings read from one XML config node, plus per-message pixel
 * bitmaps split into red, green and blue bit planes. loadConfigData reads the node's children by
 * position and builds a MessageConfigData for each message child. UpdateNode writes the edited
 * values back into the same positions, then lets each message write to the node it was loaded
 * from. InsertORModifyPoint and DeletePoint each change one bit in the planes.
 */
using System;
using System.Linq;
using System.Xml;

namespace ConfigManager
{
    [Serializable]
    public class GlobalManagerData
    {
        //global config
        private static int _MaxHeight = 20;
        /// <summary>
        /// Static, so all instances share it. The picture arrays below read it when each instance
        /// is constructed, so a change affects only instances created afterwards.
        /// </summary>
        public static int MaxHeight
        {
            get { return GlobalManagerData._MaxHeight; }
            set { GlobalManagerData._MaxHeight = value; }
        }
        public string CommPort = string.Empty;

        public int TopOffset = 0;
        
        public int Brightness = 0;

        public int PreviewWidth = 0;
        
        public int SelMessageIndex = 0;

        public int MessageCount = 0;

        public bool IsColor = false;

        public int CardType = 0; //0,91U--Y,1,91U--R,2,91U--RY,3,91U--Y-1MB

        public int Style = 0;

        public int Grid = 0;
        
        //messages config
        public MessageConfigData[] MessageConfigDatas = null;

        //语言包设置
        [NonSerialized]
        public string[,] LanPair = null;

        //图片数据存储,这里只存储文字的图片数据,属于临时的数据
        public byte[,] Picdata = new byte[MaxHeight, 512 * 8];
        /// <summary>
        /// Each row holds 4096 bytes. A message starts at byte msgindex * 512, which gives it 512
        /// bytes, or 4096 one-bit pixel columns, so eight messages fill a row. With MaxHeight at
        /// 20, y runs from 0 to 19.
        /// </summary>
        public byte[,] PicReddata = new byte[MaxHeight, 512 * 8];
        public byte[,] PicGreendata = new byte[MaxHeight, 512 * 8];
        public byte[,] PicBluedata = new byte[MaxHeight, 512 * 8];
        public int ShowHeight = 12;
        public bool PreviewFlag = false;
        public Int32 cb_PreHeight;
        /// <summary>
        /// XmlNode is not serializable, so it is excluded here and is null after deserialization.
        /// </summary>
        [NonSerialized]
        private XmlNode LocalNode = null;
        
        /// <summary>
        /// With a null node every field keeps its default, because loadConfigData returns at once.
        /// </summary>
        public GlobalManagerData(XmlNode node)
        {
            loadConfigData(node);
        }

        /// <summary>
        /// Children are read by position, not by name: 0 port text, 1 top offset, 2 brightness, 3
        /// preview width, 4 message list with a count attribute, 5 language list, 6 card type, 7
        /// style, 8 grid, 9 show height. A missing child or non-numeric text throws partway
        /// through, and fields set before that point stay changed.
        /// </summary>
        public void loadConfigData(XmlNode node)
        {
            bool iscolor = false;
            if (node == null)
                return;

            CommPort = node.ChildNodes[0].InnerText;

            TopOffset = Convert.ToInt32(node.ChildNodes[1].InnerText);

            Brightness = Convert.ToInt32(node.ChildNodes[2].InnerText);

            PreviewWidth = Convert.ToInt32(node.ChildNodes[3].InnerText);

            int intMessageCount = Convert.ToInt32(node.ChildNodes[4].Attributes["count"].Value);
            MessageCount = intMessageCount;
            // The array length comes from the count attribute, not from the number of message
            // children, so the two must agree.
            MessageConfigDatas = new MessageConfigData[intMessageCount];

            CardType = Convert.ToInt32(node.ChildNodes[6].InnerText);

            Style = Convert.ToInt32(node.ChildNodes[7].InnerText);

            Grid = Convert.ToInt32(node.ChildNodes[8].InnerText);

            ShowHeight = Convert.ToInt32(node.ChildNodes[9].InnerText);

            // Card types 0 to 2 give false and 3 to 5 give true; any other value matches neither
            // branch and keeps false.
            if (CardType == 0 || CardType == 1 || CardType == 2)
                iscolor = false;
            else if (CardType == 3 || CardType == 4 || CardType == 5)
                iscolor = true;
            IsColor = iscolor;

            for (int i = 0; i < intMessageCount; i++)
            {
                // The colour flag decides which text attribute each message reads. AutoFont is set
                // to true whatever the message node holds.
                MessageConfigDatas[i] = new MessageConfigData(node.ChildNodes[4].ChildNodes[i], iscolor);
                MessageConfigDatas[i].AutoFont = true;
            }

            LocalNode = node;

            XmlNode lannode = node.ChildNodes[5];

            // One row per language child, in document order: column 0 holds its filetxt attribute
            // and column 1 its inner text.
            LanPair = new string[lannode.ChildNodes.Count, 2];
            int lan_index= 0;
            foreach (XmlNode lan in lannode.ChildNodes)
            {
                LanPair[lan_index, 0] = lan.Attributes["filetxt"].Value;
                LanPair[lan_index++, 1] = lan.InnerText;
            }

        }
        /// <summary>
        /// 插入或修改点的数据
        /// </summary>
        /// <param name="msgindex"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void InsertORModifyPoint(int msgindex, int x, int y, byte colorindex)
        {
            // Example: msgindex 1 and x 10 give byte 512 + 1 and bit 2, so mask is 0x20 (bits
            // count from the high end) and clearmask is 0xDF. Bit 2 of colorindex drives red, bit
            // 1 green and bit 0 blue, so colorindex 6 sets red and green and clears blue. Picdata
            // is not touched. An x of 4096 or more reaches into the next message's bytes, and only
            // an index past the row end or a y of MaxHeight or more throws.
            int msgoffset = msgindex * 512;

            int byteindex = x / 8;
            int bitindex = x % 8;

            byte mask = (byte)(0x01 << (7 - bitindex));
            byte clearmask = (byte)(mask ^ 0xFF);

            if ((colorindex & 0x04) == 0x04)
                PicReddata[y, msgoffset + byteindex] = (byte)(PicReddata[y, msgoffset + byteindex] | mask);
            else
                PicReddata[y, msgoffset + byteindex] = (byte)(PicReddata[y, msgoffset + byteindex] & clearmask);

            if ((colorindex & 0x02) == 0x02)
                PicGreendata[y, msgoffset + byteindex] = (byte)(PicGreendata[y, msgoffset + byteindex] | mask);
            else
                PicGreendata[y, msgoffset + byteindex] = (byte)(PicGreendata[y, msgoffset + byteindex] & clearmask);

            if ((colorindex & 0x01) == 0x01)
                PicBluedata[y, msgoffset + byteindex] = (byte)(PicBluedata[y, msgoffset + byteindex] | mask);
            else
                PicBluedata[y, msgoffset + byteindex] = (byte)(PicBluedata[y, msgoffset + byteindex] & clearmask);
        }
        public void DeletePoint(int msgindex, int x, int y)
        {
            // Clears the same bit InsertORModifyPoint computes, in all three planes, which is the
            // same as inserting with colorindex 0.
            int msgoffset = msgindex * 512;

            int byteindex = x / 8;
            int bitindex = x % 8;

            byte mask = (byte)(0x01 << (7 - bitindex));
            byte clearmask = (byte)(mask ^ 0xFF);

            PicReddata[y, msgoffset + byteindex] = (byte)(PicReddata[y, msgoffset + byteindex] & clearmask);

            PicGreendata[y, msgoffset + byteindex] = (byte)(PicGreendata[y, msgoffset + byteindex] & clearmask);

            PicBluedata[y, msgoffset + byteindex] = (byte)(PicBluedata[y, msgoffset + byteindex] & clearmask);

        }

        /// <summary>
        /// Writes back only children 0 to 2 and 6 to 9; preview width, message count and the
        /// language list stay as they are. Messages write to their own stored nodes, not through
        /// this parameter. MessageConfigDatas must already be set, which needs an earlier load with
        /// a non-null node.
        /// </summary>
        public void UpdateNode(XmlNode node)
        {
            if (node == null)
                return;

            node.ChildNodes[0].InnerText = CommPort;

            node.ChildNodes[1].InnerText = TopOffset.ToString();

            node.ChildNodes[2].InnerText = Brightness.ToString();

            node.ChildNodes[6].InnerText = CardType.ToString();

            node.ChildNodes[7].InnerText = Style.ToString();

            node.ChildNodes[8].InnerText = Grid.ToString();
            node.ChildNodes[9].InnerText = ShowHeight.ToString();

            foreach (MessageConfigData mcd in MessageConfigDatas)
            {
                mcd.UpdateNode();
            }
        }
    }
}
