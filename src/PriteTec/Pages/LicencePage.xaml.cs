/*
 * Binds this page's XAML to a LicenceViewModel from App.LocateInstance and calls the view model's
 * Init whenever the page appears.
 */
using System.Diagnostics.CodeAnalysis;
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicencePage : ContentPage
    {
        private readonly LicenceViewModel _vm;

        public LicencePage()
        {
            this.InitializeComponent();

            _vm = App.LocateInstance<LicenceViewModel>();

            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            this.BindingContext = _vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning to the page calls Init again.
            _vm.Init();
        }
    }
}
