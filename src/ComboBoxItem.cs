namespace SSDWidget
{
    /// <summary>
    /// A combo box entry: Value carries the device index as a string, and the text is shown.
    /// </summary>
    public class ComboBoxItem
    {
        private string text;

        public ComboBoxItem(string value, string text)
        {
            this.Value = value;
            this.text = text;
        }

        public string Value { get; private set; }

        public override string ToString()
        {
            return text;
        }
    }
}
