using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using ConfigManager;
using Xunit;

// WinForms under Mono and GlobalManager.ConfigData are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The control with its protected mouse handlers open to the tests.
/// </summary>
public class Shower : TxtBmpImageShower.TxtBmpImageShower
{
    public void Mouse(MouseButtons button, int col, int row, bool move = false)
    {
        MouseEventArgs e = new MouseEventArgs(button, 1, col * 10 + 5, row * 10 + 5, 0);
        if (move)
            OnMouseMove(e);
        else
            OnMouseClick(e);
    }
}

/// <summary>
/// Loads a configuration into GlobalManager.ConfigData and shows the control on a Form, joined
/// the way a host joins it. The control is 579 x 122 with 12 rows, so each dot cell is 10 pixels.
/// </summary>
public class Host : IDisposable
{
    public const string Xml =
        "<config><port>COM3</port><topoffset>2</topoffset><brightness>7</brightness><previewwidth>40</previewwidth>" +
        "<messages count=\"2\">" +
        "<message name=\"First\" text=\"Colour one\" text1=\"Mono one\"><font name=\"Arial\" size=\"16\" bold=\"True\" italic=\"False\" />" +
        "<motion direction=\"1\" flash=\"False\" movespeed=\"3\" brightness=\"5\" looplamp=\"False\" /></message>" +
        "<message name=\"Second\" text=\"Colour two\" text1=\"Mono two\"><font name=\"Arial\" size=\"12\" bold=\"False\" italic=\"True\" />" +
        "<motion direction=\"0\" flash=\"True\" movespeed=\"4\" brightness=\"1\" looplamp=\"True\" /></message>" +
        "</messages><languages><lan filetxt=\"English.xml\">English</lan><lan filetxt=\"Deutsch.xml\">Deutsch</lan></languages>" +
        "<cardtype>{0}</cardtype><style>1</style><grid>1</grid><showheight>12</showheight></config>";

    public readonly XmlDocument Doc = new XmlDocument();
    public readonly GlobalManagerData Config;
    public readonly Form Form = new Form();
    public readonly Shower Shower = new Shower();

    public Host(int cardType)
    {
        Doc.LoadXml(string.Format(Xml, cardType));
        Config = GlobalManager.ConfigData = new GlobalManagerData(Doc.DocumentElement);
        Shower.IsColor = Config.IsColor;
        Shower.PixelDrawDatas = Config.MessageConfigDatas[0].DataList;
        Shower.ImageMaxLenChanged += e => Config.MessageConfigDatas[Shower.MsgIndex].MaxLen = e.Value;
        Form.ClientSize = new Size(600, 200);
        Form.Controls.Add(Shower);
        Form.Show();
        Shower.Size = new Size(579, 122);
        Shower.BlockHeight = 12;
    }

    /// <summary>
    /// Paints the control once, which is one frame of a moving effect.
    /// </summary>
    public Bitmap Frame()
    {
        Bitmap bmp = new Bitmap(Shower.Width, Shower.Height);
        Shower.DrawToBitmap(bmp, new Rectangle(0, 0, Shower.Width, Shower.Height));
        return bmp;
    }

    /// <summary>
    /// The colour at the centre of a dot cell, or at its corner.
    /// </summary>
    public static Color Cell(Bitmap bmp, int col, int row, bool corner = false)
    {
        Color c = bmp.GetPixel(col * 10 + (corner ? 1 : 5), row * 10 + (corner ? 1 : 5));
        return Color.FromArgb(c.R, c.G, c.B);
    }

    public void Dispose()
    {
        Form.Dispose();
        GlobalManager.ConfigData = null;
    }
}
