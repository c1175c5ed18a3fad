/*
 * Binds the page to a new ErrorViewModel from App once Init has received the message. The
 * parameterless constructor passes a null message, and the view model is also kept in a field.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorPage : ContentPage
    {
        private readonly ErrorViewModel _vm;

        public ErrorPage() : this(null)
        {
        }

        public ErrorPage(string errorMessage)
        {
            InitializeComponent();
            _vm = App.LocateInstance<ErrorViewModel>();
            _vm.Init(errorMessage);
            BindingContext = _vm;
        }
    }
}
