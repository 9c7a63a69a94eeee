/*
 * Checks LocalizationManager.LoadLanguage, which hands the language XML's entries in order to the
 * given menu items, controls and toolbar items.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using LanLoader;
using Xunit;

public class LanguageTests
{
    [Fact]
    public void LoadLanguageSetsTextsInOrder()
    {
        XmlDocument doc = new XmlDocument();
        // Each Group takes the next control for its title and following controls for its entries;
        // in the asserted results the type 1 entry replaces the ComboBox items, the type 3 entry
        // sets the TextBox's Tag, and the extra entry's text ends on controls[0], over the group
        // title "Message".
        doc.LoadXml("<Language><Menu><i>File</i><i>Save</i></Menu>" +
            "<Group text=\"Message\"><c type=\"0\">Text:</c><c type=\"1\"><o>Left</o><o>Right</o></c><c type=\"2\">x</c><c type=\"3\">Saved</c></Group>" +
            "<Group text=\"Colour\"><c type=\"0\">Grid</c></Group>" +
            "<ToolStripList><t type=\"1\">Save</t><t type=\"2\" /><t type=\"0\">Clear all</t></ToolStripList>" +
            "<extra><e>Title</e></extra></Language>");
        ToolStripMenuItem[] menu = { new ToolStripMenuItem(), new ToolStripMenuItem() };
        ComboBox box = new ComboBox();
        box.Items.Add("old");
        Control[] controls = { new GroupBox(), new Label(), box, new TextBox(), new GroupBox(), new CheckBox() };
        // The toolbar entries go to items 0, 1 and 2 in turn: type 1 sets Text, type 2 leaves the
        // separator's text empty, and type 0 sets only ToolTipText, so item 2 keeps "c".
        ToolStrip toolstrip = new ToolStrip();
        toolstrip.Items.Add("s");
        toolstrip.Items.Add(new ToolStripSeparator());
        toolstrip.Items.Add("c");

        new LocalizationManager().LoadLanguage(doc.DocumentElement, menu, controls, toolstrip);

        Assert.Equal("File", menu[0].Text);
        Assert.Equal("Save", menu[1].Text);
        Assert.Equal("Title", controls[0].Text);
        Assert.Equal("Text:", controls[1].Text);
        Assert.Equal(new object[] { "Left", "Right" }, box.Items.Cast<object>());
        Assert.Equal("Saved", controls[3].Tag);
        Assert.Equal("Colour", controls[4].Text);
        Assert.Equal("Grid", controls[5].Text);
        Assert.Equal("Save", toolstrip.Items[0].Text);
        Assert.Equal("", toolstrip.Items[1].Text);
        Assert.Equal("c", toolstrip.Items[2].Text);
        Assert.Equal("Clear all", toolstrip.Items[2].ToolTipText);
    }

    [Fact]
    public void GroupAfterToolbarStartsAtTheFirstControl()
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<Language><ToolStripList><t type=\"1\">Save</t></ToolStripList>" +
            "<Group text=\"Message\"><c type=\"0\">Text:</c></Group></Language>");
        Control[] controls = { new GroupBox(), new Label() };
        ToolStrip toolstrip = new ToolStrip();
        toolstrip.Items.Add("s");

        // A ToolStripList before the first Group does not advance through the controls, so the
        // group title still goes to controls[0].
        new LocalizationManager().LoadLanguage(doc.DocumentElement, new ToolStripMenuItem[0], controls, toolstrip);

        Assert.Equal("Message", controls[0].Text);
        Assert.Equal("Text:", controls[1].Text);
    }
}
