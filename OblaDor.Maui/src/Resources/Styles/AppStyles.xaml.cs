/*
 * Builds the style resources declared in the paired XAML markup.
 */
namespace OblaDor.Maui.Resources.Styles
{
    public partial class AppStyles
    {
        public AppStyles()
        {
            // Loads the XAML-declared contents; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
