namespace PriteTec.Pages
{
    #region Usings

    using Xamarin.Forms;
    using PriteTec.Core.ViewModels;

    #endregion

    /// <summary>
    /// Get Started page.
    /// </summary>
    public partial class GetStartedPage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetStartedPage" /> class.
        /// </summary>
        public GetStartedPage()
        {
            InitializeComponent();

            // Application.Current.MainPage must already be set and laid out; before layout its
            // Height is -1, making this request negative.
            this.GetStartedCarousel.HeightRequest = Application.Current.MainPage.Height - 200;

            this.BindingContext = App.LocateInstance<GetStartedViewModel>();
        }
    }
}
