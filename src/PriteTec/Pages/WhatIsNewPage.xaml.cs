/*
 * Shows what's new, bound to a view model taken from the app's locator at construction.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhatIsNewPage : ContentPage
    {
        public WhatIsNewPage()
        {
            InitializeComponent();
            BindingContext = App.LocateInstance<WhatIsNewViewModel>();
        }
    }
}
