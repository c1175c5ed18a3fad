/*
 * Loads the platform's licence text from an embedded resource into bindable properties; Init must
 * run before LicenceText and DisplayTitle hold anything.
 */
using PriteTec.Core.Helpers;
using PriteTec.Core.Services;
using Xamarin.Essentials;

namespace PriteTec.Core.ViewModels
{
  public class LicenceViewModel : BaseViewModelModal
  {
    private string _displayTitle;
    private string _licenceText;

    public LicenceViewModel(IMessagingService messagingService) : base(messagingService)
    {
    }

    public void Init()
    {
      var resourceName = DeviceInfo.Platform == DevicePlatform.Android ? "PriteTec.Core.Resources.licence.android.txt" : "PriteTec.Core.Resources.licence.ios.txt";
      // Waits synchronously on .Result for the text; Android reads the android file, and every
      // other platform reads the ios one.
      LicenceText = EmbeddedResourceExtension.GetTextFromResource(resourceName).Result;

      DisplayTitle = "License Agreement";
    }

    public string DisplayTitle
    {
      get => _displayTitle;
      set => SetProperty(ref _displayTitle, value);
    }

    public string LicenceText
    {
      get => _licenceText;
      set => SetProperty(ref _licenceText, value);
    }
  }
}
