/*
 * Resolves the page's view model from the app's locator, initializes it with the given parent,
 * then makes it the binding context.
 */
using PriteTec.Controls;
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class CopySchedulePage : ContentPage
  {
    #region Constructor

    public CopySchedulePage(ICopySchedule parentViewModel)
    {
      InitializeComponent();

      var viewModel = App.LocateInstance<CopyScheduleViewModel>();
      viewModel.Init(parentViewModel);

      // Set after Init so bindings first read the initialized state.
      BindingContext = viewModel;
    }

    #endregion Constructor
  }
}
