/*
 * Holds one message's text, font and display settings, read from a message XML node and written
 * back to that same node. The constructor reads attributes from child 0 (font) and child 1
 * (display) and keeps the node. UpdateNode later copies the current field values into those same
 * attributes. The colour flag given at construction decides whether the text is kept in the text
 * or the text1 attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ConfigManager
{
    [Serializable]
    public class MessageConfigData
    {
        /// <summary>
        /// XmlNode is not serializable, so this is excluded; after deserialization it is null and
        /// UpdateNode does nothing.
        /// </summary>
        [NonSerialized]
        public XmlNode LocalNode = null;
       
        public string MsgName = string.Empty;
        
        public string MsgTxt = string.Empty;
        
        public string FontName = "宋体";
        
        public int FontSize = 12;

        public bool Bold = false;

        public bool Italic = false;

        public int Direction = 0;

        public bool Flash = false;
        
        public int Movespeed = 4;
        
        public bool AutoFont = true;

        public bool vFlat = false;

        public bool ManualDraw = false;

        public int Brightness = 0;

        public int MaxLen = 0;

        public bool LoopLamp = false;

        public int TopOffset = 0;

        public bool selected = false;

        // The attribute the text was read from, so UpdateNode writes it back there.
        private string TextAttribute = "text";

        [NonSerialized]
        public Object StringBitmap = null;

        [NonSerialized]
        public Object LoadedBitmp = null;

        [NonSerialized]
        public Object CurrBitmap = null;

        public List<PixelCordinate> DataList = new List<PixelCordinate>();
        
        public MessageConfigData(XmlNode node, bool IsColor)
        {
            // A null node leaves every field at its default and LocalNode null, so UpdateNode will
            // do nothing.
            if (node == null)
                return;

            // Every attribute read here must exist: for a missing one the indexer gives null and
            // reading Value throws NullReferenceException.
            MsgName = node.Attributes["name"].Value;

            if (IsColor)
                MsgTxt = node.Attributes["text"].Value;
            else
                MsgTxt = node.Attributes["text1"].Value;
            TextAttribute = IsColor ? "text" : "text1";

            FontName = node.ChildNodes[0].Attributes["name"].Value;
            FontSize = Convert.ToInt32(node.ChildNodes[0].Attributes["size"].Value);
            // Convert.ToBoolean accepts True and False in any case, so the strings bool.ToString
            // writes in UpdateNode read back correctly.
            Bold = Convert.ToBoolean(node.ChildNodes[0].Attributes["bold"].Value);
            Italic = Convert.ToBoolean(node.ChildNodes[0].Attributes["italic"].Value);

            Direction = Convert.ToInt32(node.ChildNodes[1].Attributes["direction"].Value);
            Flash = Convert.ToBoolean(node.ChildNodes[1].Attributes["flash"].Value);
            Movespeed = Convert.ToInt32(node.ChildNodes[1].Attributes["movespeed"].Value);
            Brightness = Convert.ToInt32(node.ChildNodes[1].Attributes["brightness"].Value);
            LoopLamp = Convert.ToBoolean(node.ChildNodes[1].Attributes["looplamp"].Value);

            LocalNode = node;
        }

        public void UpdateNode()
        {
            if (LocalNode == null)
                return;

            // Only attributes that already exist are set. MsgName, AutoFont, vFlat, ManualDraw,
            // MaxLen, TopOffset, selected and DataList are not written back.
            LocalNode.Attributes[TextAttribute].Value = MsgTxt.ToString();
            
            LocalNode.ChildNodes[0].Attributes["name"].Value = FontName;
            LocalNode.ChildNodes[0].Attributes["size"].Value = FontSize.ToString();
            LocalNode.ChildNodes[0].Attributes["bold"].Value = Bold.ToString();
            LocalNode.ChildNodes[0].Attributes["italic"].Value = Italic.ToString();

            LocalNode.ChildNodes[1].Attributes["direction"].Value = Direction.ToString();
            LocalNode.ChildNodes[1].Attributes["flash"].Value = Flash.ToString();
            LocalNode.ChildNodes[1].Attributes["movespeed"].Value = Movespeed.ToString();
            LocalNode.ChildNodes[1].Attributes["brightness"].Value = Brightness.ToString();
            LocalNode.ChildNodes[1].Attributes["looplamp"].Value = LoopLamp.ToString();
        }

    }
}
