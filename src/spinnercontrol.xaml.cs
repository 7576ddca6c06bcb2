/*
 * WPF user control code-behind; all content comes from its paired XAML markup.
 */
using System.Windows.Controls;

namespace Multi_converter
{
    public partial class SpinnerControl : UserControl
    {
        public SpinnerControl()
        {
            // Loads the XAML-declared elements; without this call the control renders empty.
            InitializeComponent();
        }
    }
}
