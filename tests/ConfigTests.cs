/*
 * Checks GlobalManagerData against the sample XML in Host.Xml, formatted with a card type: reading
 * each setting and message, choosing the text attribute by card type, keeping defaults for null
 * nodes, writing edited fields back into the same elements, and setting and clearing bits in the
 * colour planes.
 */
using System.Xml;
using ConfigManager;
using Xunit;

public class ConfigTests
{
    /// <summary>
    /// Returns the root so a test can inspect the elements UpdateNode writes into.
    /// </summary>
    static XmlElement Load(int cardType, out GlobalManagerData config)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(string.Format(Host.Xml, cardType));
        config = new GlobalManagerData(doc.DocumentElement);
        return doc.DocumentElement;
    }

    [Fact]
    public void LoadReadsChildrenByPosition()
    {
        GlobalManagerData config;
        // Card type 1 is single colour: IsColor is false and each message text comes from text1,
        // here "Mono two" rather than "Colour two".
        Load(1, out config);

        Assert.Equal("COM3", config.CommPort);
        Assert.Equal(2, config.TopOffset);
        Assert.Equal(7, config.Brightness);
        Assert.Equal(40, config.PreviewWidth);
        Assert.Equal(2, config.MessageCount);
        Assert.Equal(1, config.CardType);
        Assert.Equal(1, config.Style);
        Assert.Equal(1, config.Grid);
        Assert.Equal(12, config.ShowHeight);
        Assert.False(config.IsColor);
        // Each languages child becomes one row of file name and display name.
        Assert.Equal(new string[,] { { "English.xml", "English" }, { "Deutsch.xml", "Deutsch" } }, config.LanPair);

        MessageConfigData second = config.MessageConfigDatas[1];
        Assert.Equal("Second", second.MsgName);
        Assert.Equal("Mono two", second.MsgTxt);
        Assert.Equal("Arial", second.FontName);
        Assert.Equal(12, second.FontSize);
        Assert.False(second.Bold);
        Assert.True(second.Italic);
        Assert.Equal(0, second.Direction);
        Assert.True(second.Flash);
        Assert.Equal(4, second.Movespeed);
        Assert.Equal(1, second.Brightness);
        Assert.True(second.LoopLamp);
    }

    [Fact]
    public void ColourCardsReadTextAndAreColour()
    {
        GlobalManagerData config;
        // Card type 4 is colour, so the text is read from the text attribute instead of text1.
        Load(4, out config);

        Assert.True(config.IsColor);
        Assert.Equal("Colour one", config.MessageConfigDatas[0].MsgTxt);
    }

    [Fact]
    public void NullNodesKeepDefaults()
    {
        // A null node leaves every field at its default and UpdateNode(null) returns without
        // throwing; an unbound message keeps font size 12 and a null LocalNode.
        GlobalManagerData config = new GlobalManagerData(null);
        Assert.Equal(string.Empty, config.CommPort);
        Assert.Null(config.MessageConfigDatas);
        config.UpdateNode(null);

        MessageConfigData message = new MessageConfigData(null, true);
        Assert.Equal(12, message.FontSize);
        message.UpdateNode();
        Assert.Null(message.LocalNode);
    }

    [Fact]
    public void UpdateNodeWritesFieldsBack()
    {
        GlobalManagerData config;
        XmlElement root = Load(1, out config);
        config.CommPort = "COM9";
        config.TopOffset = 3;
        config.Brightness = 8;
        config.PreviewWidth = 64;
        config.CardType = 2;
        config.Style = 0;
        config.Grid = 0;
        config.ShowHeight = 16;
        config.MessageConfigDatas[0].MsgTxt = "Edited";
        config.MessageConfigDatas[1].Bold = true;
        config.MessageConfigDatas[1].Movespeed = 9;

        config.UpdateNode(root);

        // The root's children are addressed by position, 0 for port through 9 for showheight, with
        // 4 the messages and 5 the languages element. previewwidth keeps 40 although PreviewWidth
        // was set to 64, so UpdateNode leaves that child as it was.
        Assert.Equal("COM9", root.ChildNodes[0].InnerText);
        Assert.Equal("3", root.ChildNodes[1].InnerText);
        Assert.Equal("8", root.ChildNodes[2].InnerText);
        Assert.Equal("40", root.ChildNodes[3].InnerText);
        Assert.Equal("2", root.ChildNodes[4].Attributes["count"].Value);
        Assert.Equal("2", root.ChildNodes[6].InnerText);
        Assert.Equal("0", root.ChildNodes[7].InnerText);
        Assert.Equal("0", root.ChildNodes[8].InnerText);
        Assert.Equal("16", root.ChildNodes[9].InnerText);

        // The text goes back to the attribute it was read from, and the other copy stays.
        XmlNode first = root.ChildNodes[4].ChildNodes[0];
        Assert.Equal("Edited", first.Attributes["text1"].Value);
        Assert.Equal("Colour one", first.Attributes["text"].Value);
        XmlNode second = root.ChildNodes[4].ChildNodes[1];
        Assert.Equal("Colour two", second.Attributes["text"].Value);
        // Font settings live on a message's first child and motion settings on its second.
        Assert.Equal("True", second.ChildNodes[0].Attributes["bold"].Value);
        Assert.Equal("9", second.ChildNodes[1].Attributes["movespeed"].Value);

        // Reading the written tree again gives back the edits.
        GlobalManagerData reloaded = new GlobalManagerData(root);
        Assert.Equal("Edited", reloaded.MessageConfigDatas[0].MsgTxt);
        Assert.True(reloaded.MessageConfigDatas[1].Bold);
    }

    [Fact]
    public void PointsSetAndClearTheColourPlanes()
    {
        GlobalManagerData config = new GlobalManagerData(null);

        // Message 2, column 19: byte 1024 + 2 with mask 0x10; colour 6 is red and green.
        config.InsertORModifyPoint(2, 19, 3, 6);
        // Each message owns 512 bytes per row, so message 2 starts at 1024; column 19 is byte 19 /
        // 8 = 2 and bit 19 % 8 = 3 counted from the top bit, 0x80 >> 3 = 0x10.
        Assert.Equal(0x10, config.PicReddata[3, 1026]);
        Assert.Equal(0x10, config.PicGreendata[3, 1026]);
        Assert.Equal(0, config.PicBluedata[3, 1026]);

        // A new colour clears the planes it does not use, and leaves the other bits.
        config.PicReddata[3, 1026] |= 0x01;
        // Colour 1 sets only blue; with 6 as red and green, bit 0 of a colour is blue, bit 1 green
        // and bit 2 red.
        config.InsertORModifyPoint(2, 19, 3, 1);
        Assert.Equal(0x01, config.PicReddata[3, 1026]);
        Assert.Equal(0, config.PicGreendata[3, 1026]);
        Assert.Equal(0x10, config.PicBluedata[3, 1026]);

        config.Picdata[3, 1026] = 0x10;
        config.InsertORModifyPoint(2, 19, 3, 7);
        // DeletePoint clears the dot's bit from all three colour planes, and Picdata still holds
        // the 0x10 set by hand afterwards.
        config.DeletePoint(2, 19, 3);
        Assert.Equal(0x01, config.PicReddata[3, 1026]);
        Assert.Equal(0, config.PicGreendata[3, 1026]);
        Assert.Equal(0, config.PicBluedata[3, 1026]);
        Assert.Equal(0x10, config.Picdata[3, 1026]);
    }
}
