/*
 * Binds the page to an AboutViewModel from App.LocateInstance, showing the loading view during
 * construction and switching to the loaded view once the page appears.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage
    {
        private AboutViewModel _vm;

        public AboutPage()
		{
			InitializeComponent();

            // This starting state is reversed by OnAppearing.
            LoadedContentView.IsVisible = false;
            LoadingContentView.IsVisible = true;
            _vm = App.LocateInstance<AboutViewModel>();
			BindingContext = _vm;
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing can run again when the page reappears, and it sets the same visibility
            // each time.
            LoadedContentView.IsVisible = true;
            LoadingContentView.IsVisible = false;
        }
    }
}
