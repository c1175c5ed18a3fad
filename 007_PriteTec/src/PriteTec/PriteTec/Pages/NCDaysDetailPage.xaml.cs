using PriteTec.Core.ViewModels;
using PriteTec.Resources;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    public partial class NCDaysDetailPage : ContentPage
    {
        public NCDaysDetailPage()
        {
            InitializeComponent();
            _vm = App.LocateInstance<NCDaysDetailViewModel>();
            BindingContext = _vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var colors = new Dictionary<string, System.Drawing.Color>
            {
                { "Red", (System.Drawing.Color)ResourcesManager.GetColorValue("Red") },
                { "White", (System.Drawing.Color)ResourcesManager.GetColorValue("White") },
                { "Blue", (System.Drawing.Color)ResourcesManager.GetColorValue("DarkBlue") },
                { "LightGray", (System.Drawing.Color)ResourcesManager.GetColorValue("Gray200") }
            };

            var height = Application.Current.MainPage.Height;
            _vm.Init(colors, height);
        }
    }
}
