// Stand-in for the CircularGauge library (not served by the package registry): a control that holds
// the gauge's current value and draws no dial.
using System.Windows;
using System.Windows.Controls;

namespace CircularGauge
{
    public class CircularGaugeControl : Control
    {
        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register("CurrentValue", typeof(double), typeof(CircularGaugeControl), new PropertyMetadata(0.0));

        public double CurrentValue
        {
            get { return (double)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }
    }
}
