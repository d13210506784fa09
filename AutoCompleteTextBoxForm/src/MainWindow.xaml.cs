using System.Windows;

namespace AutoCompleteTextBoxForm
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // Set after InitializeComponent, so bindings declared in the XAML resolve against this
            // view model once it is assigned.
            this.DataContext = new TestVM();
        }
    }
}
