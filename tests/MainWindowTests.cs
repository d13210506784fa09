using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using AutoCompleteTextBoxForm;
using Xunit;

namespace AutoCompleteTextBox.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// WPF drops a binding to a missing property without a word, so every path that
        /// MainWindow.xaml binds must be a public property of its DataContext, TestVM, and the box
        /// over Values must key its items by a string property, as OnSourceChanged reads it.
        /// </summary>
        [Fact]
        public void WindowBindsOnlyWhatTestVMHolds()
        {
            XDocument window = XDocument.Load(Repo.File("AutoCompleteTextBoxForm/src/MainWindow.xaml"));
            var paths = window.Descendants().Attributes()
                .Select(a => Regex.Match(a.Value, @"^\{Binding\s+(?:Path=)?(\w+)"))
                .Where(m => m.Success)
                .Select(m => m.Groups[1].Value)
                .ToList();
            Assert.Contains("Values", paths);
            Assert.Contains("Valuesstr", paths);
            foreach (string path in paths)
            {
                Assert.True(typeof(TestVM).GetProperty(path, BindingFlags.Public | BindingFlags.Instance) != null, path + " is not a property of TestVM");
            }

            XElement box = window.Descendants().Single(e => e.Name.LocalName == "AutoCompleteTextBox" && (string)e.Attribute("EnumSource") == "{Binding Values}");
            string displayText = (string)box.Attribute("DisplayText");
            var vm = new TestVM();
            Assert.Equal(3660, vm.Values.Count);
            foreach (TestNameValue item in vm.Values)
            {
                PropertyInfo key = item.GetType().GetProperty(displayText);
                Assert.True(key != null && key.PropertyType == typeof(string), displayText + " is not a string property of the entries");
                // The TextBlock bound to SelectedItm shows the chosen entry by the same name.
                Assert.Equal((string)key.GetValue(item, null), item.ToString());
            }
        }
    }
}
