/*
 * Runs MainForm on the config.xml copied beside the test binaries: the first test checks the
 * startup language, the link between message and editor and a language switch; the second saves a
 * temporary copy and opens it again.
 */
using System;
using System.IO;
using ConfigManager;
using Example;
using TxtBmpImageShower;
using Xunit;

public class ExampleTests
{
    static readonly string ShippedConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml");

    [Fact]
    public void StartsInTheFirstLanguageAndSwitches()
    {
        using (MainForm form = new MainForm(ShippedConfig))
        {
            form.Show();
            Assert.Equal("LED message editor", form.Text);
            Assert.True(form.Shower.IsColor);
            Assert.Same(GlobalManager.ConfigData.MessageConfigDatas[0].DataList, form.Shower.PixelDrawDatas);

            form.EffectList.SelectedIndex = (int)MovingMode.MovingLeft;
            form.ColourList.SelectedIndex = 4;
            Assert.Equal(1, form.Shower.HMoveInterval);
            Assert.True(GlobalManager.ConfigData.PreviewFlag);

            // Switching language replaces the effect items, and ApplyLanguage selects MovingLeft
            // and colour 4 again.
            form.LanguageMenu.DropDownItems[1].PerformClick();
            Assert.Equal("LED-Meldungseditor", form.Text);
            Assert.Equal("Datei", form.FileMenu.Text);
            Assert.Equal("Links", form.EffectList.SelectedItem);
            Assert.Equal(4, form.Shower.ColorIndex);
        }
    }

    [Fact]
    public void SaveKeepsTextAndGridForTheNextStart()
    {
        // A temporary copy keeps the saved edits out of the shipped file.
        string path = Path.GetTempFileName();
        File.Copy(ShippedConfig, path, true);
        using (MainForm form = new MainForm(path))
        {
            form.MessageList.SelectedIndex = 1;
            form.MessageText.Text = "Edited";
            form.GridCheck.Checked = false;
            form.SaveMenu.PerformClick();
        }
        // A fresh form reads the file again, so the text and grid state can only have come from
        // Save.
        using (MainForm form = new MainForm(path))
        {
            form.MessageList.SelectedIndex = 1;
            Assert.Equal("Edited", form.MessageText.Text);
            Assert.False(form.Shower.ShowGrid);
        }
        File.Delete(path);
    }
}
