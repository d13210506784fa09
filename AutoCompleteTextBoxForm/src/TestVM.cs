/*
 * Holds two generated lists plus a text value and a selected object, and raises PropertyChanged on
 * every setter so bound WPF controls refresh; MainWindow sets an instance as its DataContext. The
 * constructor fills both lists in locals, then assigns them through the setters.
 */
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;

namespace AutoCompleteTextBoxForm
{
    public class TestVM : INotifyPropertyChanged
    {
        private List<TestNameValue> _values;
        private List<object> _valuesstr;
        private string _seltext;
        private object _selItem;

        public List<TestNameValue> Values
        {
            get { return _values; }
            set { _values = value; OnPropertyChanged("Values"); }
        }
        public List<object> Valuesstr
        {
            get { return _valuesstr; }
            set { _valuesstr = value; OnPropertyChanged("Valuesstr"); }
        }

        public string Text
        {
            get { return _seltext; }
            set { _seltext = value; OnPropertyChanged("Text"); }
        }
        public object SelectedItm
        {
            get { return _selItem; }
            set { _selItem = value; OnPropertyChanged("SelectedItm"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public TestVM()
        {
            List<TestNameValue> v = new List<TestNameValue>();
            List<object> vs = new List<object>();

            // The bound is inclusive, so there are 305 passes: Values ends with 3660 entries (12
            // per pass) and Valuesstr with 305.
            for (int i = 0; i <= 304; i++)
            {
                // Names can repeat with different numbers: "train"+15 and "train1"+5 both give
                // "train15".
                v.Add(new TestNameValue("train" + i, i));
                v.Add(new TestNameValue("train1" + i, i));
                v.Add(new TestNameValue("train2" + i, i));
                v.Add(new TestNameValue("name" + i, i));
                v.Add(new TestNameValue("driving mode" + i, i));
                v.Add(new TestNameValue("spees" + i, i));
                v.Add(new TestNameValue("trdweain" + i, i));
                v.Add(new TestNameValue("ewetrain1" + i, i));
                v.Add(new TestNameValue("ewetrain2" + i, i));
                v.Add(new TestNameValue("ename" + i, i));
                v.Add(new TestNameValue("dfriving mode" + i, i));
                v.Add(new TestNameValue("sdpeeews" + i, i));
                vs.Add("str" + i);
            }

            // Assigning only after filling sends one notification per list, since List raises none
            // per item.
            Values = v;
            Valuesstr = vs;
        }
    }
}
