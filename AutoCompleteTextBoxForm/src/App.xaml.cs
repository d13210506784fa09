using System.Windows;

namespace AutoCompleteTextBoxForm
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
