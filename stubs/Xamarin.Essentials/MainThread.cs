// Stand-in for Xamarin.Essentials' MainThread: there is no UI thread here, so the action runs on the caller's thread.
using System;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => action();
    }
}
