using System.Windows.Controls;
using ComboBoxItem = SSDWidget.ComboBoxItem;

namespace HelperLib
{
    public static class ComboUtil
    {
        /// <summary>
        /// The selected item, or one whose Value is "" when nothing is selected.
        /// </summary>
        public static ComboBoxItem GetItem(ComboBox comboBox)
        {
            ComboBoxItem item = comboBox.SelectedItem as ComboBoxItem;
            if (item == null)
            {
                return new ComboBoxItem("", "");
            }
            return item;
        }

        /// <summary>
        /// Removes the item that carries the given value, if there is one.
        /// </summary>
        public static void RemoveItem(ComboBox comboBox, string value)
        {
            foreach (ComboBoxItem item in comboBox.Items)
            {
                if (item.Value == value)
                {
                    comboBox.Items.Remove(item);
                    return;
                }
            }
        }
    }
}
