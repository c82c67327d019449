/*
 * Xamarin.Forms page built from compiled XAML, with no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeTor.Content_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Activation : ContentPage
    
    {
        public Activation()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
