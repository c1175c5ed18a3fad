using PriteTec.Converters;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeEntryPage : ContentPage
    {
        public TimeEntryPage()
        {
            InitializeComponent();

            BindingContext = new TimeEntryViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            (BindingContext as TimeEntryViewModel)?.LoadDataCommand.Execute(null);
        }

    }
}
