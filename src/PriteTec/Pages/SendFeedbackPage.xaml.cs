/*
 * Loads the page's XAML, then binds it to a view model obtained from App.LocateInstance.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;

namespace PriteTec.Pages
{
	public partial class SendFeedbackPage : ContentPage
	{
		private readonly SendFeedbackViewModel _vm;

		public SendFeedbackPage ()
		{
			InitializeComponent ();
			_vm = App.LocateInstance<SendFeedbackViewModel>();
			// Bindings declared in the XAML resolve against this view model.
			BindingContext = _vm;
		}
	}
}
