/*
 * Builds the editor window from an XML configuration file and keeps one GlobalManagerData, also
 * published as GlobalManager.ConfigData, as the shared state of the session. The message, effect
 * and colour lists and the grid box push each choice into the Shower control and, where it is
 * saved, into Config. The Shower reports a changed image length back into the selected message's
 * MaxLen, and a timer repaints it while an effect runs. Save copies the edited text into Config,
 * lets Config write itself into the loaded XmlDocument and writes that document back to the path
 * it came from.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ConfigManager;
using LanLoader;
using TxtBmpImageShower;

namespace Example
{
    /// <summary>
    /// The host of the three parts: loads the configuration into GlobalManager.ConfigData, joins
    /// the dot editor to the selected message, applies the language files and saves.
    /// </summary>
    public class MainForm : Form
    {
        readonly string ConfigPath;
        /// <summary>
        /// Kept so Save updates the same tree the configuration was read from and writes it back to
        /// ConfigPath.
        /// </summary>
        readonly XmlDocument ConfigDoc = new XmlDocument();
        readonly GlobalManagerData Config;

        internal readonly ToolStripMenuItem FileMenu = new ToolStripMenuItem();
        internal readonly ToolStripMenuItem SaveMenu = new ToolStripMenuItem();
        internal readonly ToolStripMenuItem ClearMenu = new ToolStripMenuItem();
        internal readonly ToolStripMenuItem LanguageMenu = new ToolStripMenuItem();
        internal readonly ToolStrip Tools = new ToolStrip();
        internal readonly GroupBox MessageGroup = new GroupBox();
        internal readonly Label MessageLabel = new Label();
        internal readonly Label TextLabel = new Label();
        internal readonly Label EffectLabel = new Label();
        internal readonly Label ColourLabel = new Label();
        internal readonly ListBox MessageList = new ListBox();
        internal readonly TextBox MessageText = new TextBox();
        internal readonly ComboBox EffectList = new ComboBox();
        internal readonly ComboBox ColourList = new ComboBox();
        internal readonly CheckBox GridCheck = new CheckBox();
        internal readonly Label StatusLabel = new Label();
        internal readonly TxtBmpImageShower.TxtBmpImageShower Shower = new TxtBmpImageShower.TxtBmpImageShower();
        /// <summary>
        /// A Windows Forms timer, so its ticks run on the UI thread; it only repaints the Shower,
        /// and each paint is one frame of the running effect.
        /// </summary>
        readonly Timer PreviewTimer = new Timer();

        public MainForm(string configPath)
        {
            ConfigPath = configPath;
            // XmlDocument.Load throws on a missing or malformed file, so the constructor fails
            // before any control is built.
            ConfigDoc.Load(configPath);
            Config = GlobalManager.ConfigData = new GlobalManagerData(ConfigDoc.DocumentElement);

            ClientSize = new Size(800, 420);

            MenuStrip menu = new MenuStrip();
            FileMenu.DropDownItems.Add(SaveMenu);
            FileMenu.DropDownItems.Add(ClearMenu);
            menu.Items.Add(FileMenu);
            menu.Items.Add(LanguageMenu);
            for (int i = 0; i < Config.LanPair.GetLength(0); i++)
            {
                // Copied into a local so each menu handler captures its own file name; a lambda
                // capturing i would see the loop's final value.
                string file = Config.LanPair[i, 0];
                LanguageMenu.DropDownItems.Add(Config.LanPair[i, 1], null, (s, e) => ApplyLanguage(file));
            }
            MainMenuStrip = menu;

            // Index 0 is the save button, 1 a separator and 2 the clear button; the two handlers
            // below and the order of the language file's toolbar entries depend on these
            // positions.
            Tools.Items.Add(new ToolStripButton());
            Tools.Items.Add(new ToolStripSeparator());
            Tools.Items.Add(new ToolStripButton());
            SaveMenu.Click += (s, e) => Save();
            ClearMenu.Click += (s, e) => Shower.ClearImage();
            Tools.Items[0].Click += (s, e) => Save();
            Tools.Items[2].Click += (s, e) => Shower.ClearImage();

            MessageGroup.Dock = DockStyle.Top;
            MessageGroup.Height = 90;
            Place(MessageLabel, 10, 20, 60);
            Place(MessageList, 70, 18, 130);
            MessageList.Height = 64;
            Place(TextLabel, 210, 20, 50);
            Place(MessageText, 260, 18, 200);
            Place(EffectLabel, 470, 20, 60);
            Place(EffectList, 530, 18, 120);
            Place(ColourLabel, 470, 52, 60);
            Place(ColourList, 530, 50, 120);
            Place(GridCheck, 260, 50, 200);
            EffectList.DropDownStyle = ComboBoxStyle.DropDownList;
            ColourList.DropDownStyle = ComboBoxStyle.DropDownList;
            // The list keeps the order of MessageConfigDatas, so a list index is used directly as
            // the message index.
            foreach (MessageConfigData message in Config.MessageConfigDatas)
                MessageList.Items.Add(message.MsgName);

            StatusLabel.Dock = DockStyle.Bottom;

            Shower.Dock = DockStyle.Fill;
            Shower.IsColor = Config.IsColor;
            Shower.OuterLabel = StatusLabel;
            Shower.PreviewLength = Config.PreviewWidth;
            Shower.ImageMaxLenChanged += e => Config.MessageConfigDatas[Shower.MsgIndex].MaxLen = e.Value;

            // Docking takes controls from the last added back to the first: the menu docks at the
            // top, then the toolbar and the message group below it, the status label at the
            // bottom, and the Shower, added first, fills what is left.
            Controls.Add(Shower);
            Controls.Add(StatusLabel);
            Controls.Add(MessageGroup);
            Controls.Add(Tools);
            Controls.Add(menu);
            Shower.BlockHeight = Config.ShowHeight;

            MessageList.SelectedIndexChanged += (s, e) => SelectMessage();
            EffectList.SelectedIndexChanged += (s, e) => SelectEffect();
            ColourList.SelectedIndexChanged += (s, e) =>
            {
                if (ColourList.SelectedIndex >= 0)
                    Shower.ColorIndex = ColourList.SelectedIndex;
            };
            GridCheck.CheckedChanged += (s, e) =>
            {
                Shower.ShowGrid = GridCheck.Checked;
                Config.Grid = GridCheck.Checked ? 1 : 0;
            };
            PreviewTimer.Interval = 100;
            PreviewTimer.Tick += (s, e) => Shower.Refresh();

            // The Shower's grid state is set first, so the CheckedChanged raised here only writes
            // back the value just read.
            Shower.ShowGrid = Config.Grid != 0;
            GridCheck.Checked = Shower.ShowGrid;
            // Applying the first language fills the effect and colour lists and selects the
            // Shower's current effect and colour, which runs SelectEffect. SelMessageIndex must be
            // -1 or a valid list index, since ListBox throws for any other value.
            ApplyLanguage(Config.LanPair[0, 0]);
            MessageList.SelectedIndex = Config.SelMessageIndex;
        }

        void Place(Control control, int x, int y, int width)
        {
            control.SetBounds(x, y, width, control.Height);
            MessageGroup.Controls.Add(control);
        }

        /// <summary>
        /// The language file is found beside the program. Its Group fills the controls in this
        /// order, and replaces the effect and colour choices, so the current ones are chosen again.
        /// </summary>
        internal void ApplyLanguage(string file)
        {
            XmlDocument doc = new XmlDocument();
            // Language files are looked up in the program's directory, not beside the
            // configuration file.
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
            // The file's entries are applied to these arrays in order, so a new control needs its
            // entry at the same place in every language file.
            new LocalizationManager().LoadLanguage(doc.DocumentElement,
                new ToolStripMenuItem[] { FileMenu, SaveMenu, ClearMenu, LanguageMenu },
                new Control[] { MessageGroup, MessageLabel, TextLabel, EffectLabel, ColourLabel, GridCheck, EffectList, ColourList, StatusLabel, this },
                Tools);
            // The language file replaces the list items, so both selections are set again; the
            // effect list must follow the order of MovingMode because the enum value serves as the
            // index.
            EffectList.SelectedIndex = (int)Shower.CurrentMovingMode;
            ColourList.SelectedIndex = Shower.ColorIndex;
        }

        void SelectMessage()
        {
            int index = MessageList.SelectedIndex;
            if (index < 0)
                return;
            Shower.MsgIndex = index;
            // The message's own list is handed over (ExampleTests checks Assert.Same), so drawing
            // in the Shower edits the configuration directly.
            Shower.PixelDrawDatas = Config.MessageConfigDatas[index].DataList;
            Shower.MaxLen = Config.MessageConfigDatas[index].MaxLen;
            Config.SelMessageIndex = index;
            // Text typed into the box reaches the configuration only in Save, which copies it into
            // whichever message is selected then.
            MessageText.Text = Config.MessageConfigDatas[index].MsgTxt;
            Shower.Refresh();
        }

        /// <summary>
        /// A stopped preview resets the effect intervals, so they are set again for every mode.
        /// </summary>
        void SelectEffect()
        {
            if (EffectList.SelectedIndex < 0)
                return;
            Shower.CurrentMovingMode = (MovingMode)EffectList.SelectedIndex;
            Shower.HMoveInterval = 1;
            Shower.VMoveInterval = 1;
            // Every mode except MovingStop counts as a running preview and starts the 100 ms
            // repaint timer.
            Config.PreviewFlag = Shower.CurrentMovingMode != MovingMode.MovingStop;
            PreviewTimer.Enabled = Config.PreviewFlag;
            Shower.Refresh();
        }

        internal void Save()
        {
            Config.MessageConfigDatas[Shower.MsgIndex].MsgTxt = MessageText.Text;
            Config.UpdateNode(ConfigDoc.DocumentElement);
            ConfigDoc.Save(ConfigPath);
        }
    }
}
