using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriteTec.Core.Models.DisplayModels;

namespace PriteTec.Controls
{
    public partial class ListControl : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create("Title", typeof(string), typeof(ListControl));

        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create("Items", typeof(List<ListControlItem>), typeof(ListControl), null,
                propertyChanged: OnItemsPropertyChanged);
    }
}
