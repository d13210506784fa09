using System.Runtime.CompilerServices;

namespace AutoCompleteTextBox.Tests
{
    /// <summary>
    /// Finds the checkout's files from this file's own path, so the XAML and the control's source
    /// can be read as data.
    /// </summary>
    static class Repo
    {
        /// <summary>
        /// Returns the full path of a file given relative to the checkout's root.
        /// </summary>
        public static string File(string relative, [CallerFilePath] string here = "")
        {
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(here), "..", relative));
        }
    }
}
