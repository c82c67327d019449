/*
 * A popup page whose content is built from its XAML.
 */
using Rg.Plugins.Popup.Pages;

namespace LormeTor.Popup_Pages
{
    public partial class BusyPopUp : PopupPage
    {
        public BusyPopUp()
        {
            InitializeComponent();
        }
    }
}
