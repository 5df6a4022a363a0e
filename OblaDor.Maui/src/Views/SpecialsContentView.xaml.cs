/*
 * A content view whose layout is loaded from its XAML when constructed.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace OblaDor.Maui.Views
{
    public partial class SpecialsContentView : ContentView
    {
        public SpecialsContentView()
        {
            InitializeComponent();
        }
    }
}
