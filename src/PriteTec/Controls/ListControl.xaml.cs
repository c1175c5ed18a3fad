/*
 * A XAML-defined content view that serves as its own binding source.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Controls
{
    public partial class ListControl : ContentView
    {

	    public ListControl ()
        {
            InitializeComponent ();
            // XAML bindings here resolve against this control, not any inherited parent binding
            // context.
            BindingContext = this;
        }
    }
}
