#pragma warning disable 1591

namespace PriteTec.Pages
{
	public partial class SendFeedbackPage : global::Xamarin.Forms.ContentPage
	{
		private readonly global::PriteTec.Core.ViewModels.SendFeedbackViewModel _vm;

		public SendFeedbackPage ()
		{
			InitializeComponent ();
			_vm = App.LocateInstance<global::PriteTec.Core.ViewModels.SendFeedbackViewModel>();
			BindingContext = _vm;
		}
	}
}
#pragma warning restore 1591
