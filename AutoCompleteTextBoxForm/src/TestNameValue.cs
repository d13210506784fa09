namespace AutoCompleteTextBoxForm
{
    /// <summary>
    /// A sample entry for TestVM: the display string Name and the Value it stands for.
    /// </summary>
    public class TestNameValue
    {
        /// <summary>
        /// Creates an entry shown as name and standing for value.
        /// </summary>
        public TestNameValue(string name, object value)
        {
            this.Name = name;
            this.Value = value;
        }

        /// <summary>
        /// The display string, which AutoCompleteTextBox reads through DisplayText.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The value the entry stands for.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Returns Name, so the window shows the chosen entry by its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
