using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace AutoCompleteTextBox.Tests
{
    public class TemplateTests
    {
        static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// OnApplyTemplate looks each part up by name and casts it, and InitializeEvents uses them
        /// all, so the default template must hold every part as that type, with the search box and
        /// the drop-down inside the panel whose PreviewKeyDown sees the keys, the list inside the
        /// drop-down, and the search box's Tag (HiglightedText) shown as its hint.
        /// </summary>
        [Fact]
        public void DefaultTemplateHoldsEveryPartTheControlLooksUp()
        {
            string code = File.ReadAllText(Repo.File("WPfControls/src/AutoCompleteTextBox.cs"));
            var lookups = Regex.Matches(code, @"FindName\(""(PART_\w+)"", this\) as (\w+)")
                .Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
            Assert.Equal(4, lookups.Count);

            XElement template = XDocument.Load(Repo.File("WPfControls/src/Themes/Generic.xaml"))
                .Descendants().Where(e => e.Name.LocalName == "Style" && (string)e.Attribute("TargetType") == "{x:Type local:AutoCompleteTextBox}")
                .Descendants().Single(e => e.Name.LocalName == "ControlTemplate");
            var parts = template.Descendants().Where(e => e.Attribute(Xaml + "Name") != null)
                .ToDictionary(e => (string)e.Attribute(Xaml + "Name"));
            foreach (var lookup in lookups)
            {
                Assert.True(parts.ContainsKey(lookup.Key), lookup.Key + " is missing from the template");
                Assert.Equal(lookup.Value, parts[lookup.Key].Name.LocalName);
            }

            Assert.Contains(parts["PART_SERACHTEXT"], parts["PART_PANEL"].Descendants());
            Assert.Contains(parts["PART_DROPDOWN"], parts["PART_PANEL"].Descendants());
            Assert.Contains(parts["PART_LISTVIEW"], parts["PART_DROPDOWN"].Descendants());
            Assert.Contains(template.Descendants(), e => (string)e.Attribute("Text") == "{Binding Tag, ElementName=PART_SERACHTEXT}");
        }
    }
}
