/*
 * Applies translated text from an XML node to a form's menu items, controls and tool strip,
 * matching each XML child to its target only by position. One counter, i, walks the target arrays.
 * Menu, toolstriplist and extra sections restart it at zero, while consecutive Group sections keep
 * advancing it, so their controls sit one after another in the controls array.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace LanLoader
{

    public class LocalizationManager
    {
        public void LoadLanguage(XmlNode mainnode, ToolStripMenuItem[] Menuitems, Control[] controls, ToolStrip toolstrip)
        {
            int i = 0;
            foreach (XmlNode node in mainnode.ChildNodes)
            {
                // This match is case-sensitive, as is the one for Group, unlike the lowercased
                // checks for toolstriplist and extra.
                if (node.Name == "Menu")
                {
                    i = 0;
                    foreach (XmlNode curnode in node.ChildNodes)
                    {
                        Menuitems[i++].Text = curnode.InnerText;
                    }
                    i = 0;
                }
                else if (node.Name == "Group")
                {
                    // The group's caption takes the next slot before its children, and i is not
                    // reset, so a Group with two children uses slots 0 to 2 and the next Group
                    // starts at 3.
                    controls[i++].Text = node.Attributes["text"].Value;
                    foreach (XmlNode curnode in node.ChildNodes)
                    {
                        // A child without a type attribute makes the indexer return null, so
                        // reading Value throws. A type other than 0, 1 or 3 leaves i unchanged and
                        // uses no slot.
                        if (curnode.Attributes["type"].Value == "0")
                        {
                            controls[i++].Text = curnode.InnerText;
                        }
                        else if (curnode.Attributes["type"].Value == "1")
                        {
                            // The cast throws InvalidCastException unless this slot holds a
                            // ComboBox. Clearing first replaces the entries instead of appending
                            // to them.
                            ComboBox box = (ComboBox)controls[i++];
                            box.Items.Clear();
                            for (int j = 0; j < curnode.ChildNodes.Count; j++)
                            {
                                box.Items.Add(curnode.ChildNodes[j].InnerText);
                            }
                        }
                        else if (curnode.Attributes["type"].Value == "3")
                        {
                            // Type 3 stores the text in Tag instead of displaying it.
                            controls[i++].Tag = curnode.InnerText;
                        }
                    }
                }
                else if (node.Name.ToLower() == "toolstriplist")
                {
                    // i is set back to 0 after the items, so a following Group starts at the
                    // first control.
                    i=0;
                    foreach (XmlNode curnode in node.ChildNodes)
                    {
                        if (curnode.Attributes["type"].Value == "0")
                        {
                            toolstrip.Items[i++].ToolTipText=curnode.InnerText;
                        }
                        else if(curnode.Attributes["type"].Value == "1")
                        {
                            toolstrip.Items[i++].Text= curnode.InnerText;
                        }
                        else if (curnode.Attributes["type"].Value == "2")
                        {
                            // Type 2 steps past an item without changing it, which keeps later
                            // entries aligned with their items.
                            i++;
                        }
                    }
                    i = 0;
                }
                else if(node.Name.ToLower()=="extra")
                {
                    // Extra writes from the first control again, overwriting anything a Group set
                    // in those slots. Afterwards i is left at the extra count.
                    i = 0;
                    for (int j=0;j<node.ChildNodes.Count;j++)
                    {
                        controls[i++].Text = node.ChildNodes[j].InnerText;
                    }
                        
                }
                
            }
        }
    }
}
