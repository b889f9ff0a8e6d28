/*
 * A user setting with its save key, display name, page, and optional label and edit control. While
 * an edit control is attached, Value reads from the control instead of the stored string.
 * SaveChanges writes that value into the global settings and saves the file.
 */
using System;
using System.Windows.Forms;

namespace ADAShared.Objects
{
    public class VariablePro : Variable
    {
        public string SaveName;
        public string DisplayName = "";
        public string ToolTip;
        public bool UserEditable = false;
        public Location Location;
        public Label LabelControl;
        public Control EditControl;

        public bool IsSet
        {
            get { return Value != null && Value != ""; }
        }

        /// <summary>
        /// Once an edit control is shown, the value is what the user typed or picked there; a
        /// list gives "current,option1,option2,...".
        /// </summary>
        public override string Value
        {
            get
            {
                ComboBox combo = EditControl as ComboBox;
                if (combo != null)
                {
                    // For example, selecting "b" from the items a and b gives "b,a,b"; with no
                    // selection it gives ",a,b".
                    string value = Convert.ToString(combo.SelectedItem);
                    foreach (object item in combo.Items)
                    {
                        value += "," + item;
                    }
                    return value;
                }
                return EditControl != null ? EditControl.Text : base.Value;
            }
            // Setting writes only the stored string; while an edit control is attached, reads
            // still come from the control.
            set { base.Value = value; }
        }

        /// <summary>
        /// Needs EditControl to be a ComboBox, or the cast throws.
        /// </summary>
        public void SelectComboItem(string item)
        {
            ((ComboBox)EditControl).SelectedItem = item;
        }

        public void SaveChanges()
        {
            Statics.DataGlobal.SetSetting("ADA", SaveName, Value);
            Statics.DataGlobal.Save();
        }
    }
}
