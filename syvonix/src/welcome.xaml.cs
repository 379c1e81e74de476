/*
 * Code-behind for a WPF user control whose constructor loads its XAML layout; it also has an empty
 * content-rendered handler.
 */
using System;
using System.Windows;
using System.Drawing.Imaging;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace syvoNix
{
    /// <summary>
    /// Interaction logic for welcome.xaml
    /// </summary>
    public partial class welcome : UserControl
    {
        public welcome()
        {
            // Builds the elements declared in the markup, so named controls stay null until this
            // call returns.
            InitializeComponent();
        }

        void Window_ContentRendered(object sender, EventArgs e)
        {

        }

    }
}
