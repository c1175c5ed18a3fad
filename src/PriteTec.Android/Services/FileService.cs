/*
 * Opens a stored PDF in whatever app can view it, first checking storage permission. A
 * MessagingCenter subscription on LaunchPDFViewer holds the open-file action for the given path.
 * That message is sent right away when permission is present. Otherwise permission is requested
 * using requestFilePermissionId, and the subscription stays in place for any later send of the
 * same message.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.Content;
using System;
using Java.IO;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Services;
using Android.Widget;

namespace PriteTec.Droid.Services
{
    public class FileService : FileServiceBase
    {
        private readonly Activity activity;
        /// <summary>
        /// This request code is passed to RequestPermissions so the permission result can be
        /// matched back to this request.
        /// </summary>
        private readonly int requestFilePermissionId;

        public FileService(Activity activity, int requestFilePermissionId)
        {
            this.activity = activity;
            this.requestFilePermissionId = requestFilePermissionId;
        }

        private bool CanAccessExternalStorage()
        {
            // Below API 23, storage permissions are granted at install time, so no runtime check
            // is needed.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                return true;

            var isReadOnly = Android.OS.Environment.MediaMountedReadOnly.Equals(Android.OS.Environment.ExternalStorageState);
            var isMounted = Android.OS.Environment.MediaMounted.Equals(Android.OS.Environment.ExternalStorageState);
            var canWrites = activity.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted;
            var canReads = activity.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted;

            // Access requires both permissions plus storage that is mounted writable; a read-only
            // mount fails.
            return canWrites && canReads && isMounted && !isReadOnly;
        }

        override public void OpenFileInDefaultApp(string internalPath)
        {
            // Unsubscribing first keeps only one handler, tied to the latest path, when this
            // method is called repeatedly.
            Xamarin.Forms.MessagingCenter.Unsubscribe<object, string>(activity, Navigation.LaunchPDFViewer);
            Xamarin.Forms.MessagingCenter.Subscribe<object, string>(activity, Navigation.LaunchPDFViewer, (sender, args) =>
            {

                var file = new Java.IO.File(internalPath);
                // The authority is the package name plus ".fileprovider". It must match a
                // FileProvider registered for the app, or GetUriForFile throws.
                var fileUri = FileProvider.GetUriForFile(activity, activity.PackageName + ".fileprovider", file);

                Intent intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(fileUri, "application/pdf");
                // GrantReadUriPermission lets the viewer read the content URI, and NewTask lets
                // the viewer start in its own task.
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset | ActivityFlags.GrantReadUriPermission);

                try
                {
                    activity.StartActivity(intent);
                }
                catch (System.Exception)
                {
                    // Starting the activity throws when no installed app handles application/pdf;
                    // a short toast is shown instead.
                    Android.Widget.Toast.MakeText(activity, "No Application Available to View PDF", Android.Widget.ToastLength.Short).Show();
                }

            }, null);

            if (CanAccessExternalStorage())
            {
                // Send runs the subscribed handler at once, opening the PDF.
                Xamarin.Forms.MessagingCenter.Send<object, string>(activity, Navigation.LaunchPDFViewer, null);
            }
            else
            {
                activity.RequestPermissions(new string[] {
                    Android.Manifest.Permission.WriteExternalStorage,
                    Android.Manifest.Permission.ReadExternalStorage },
                    requestFilePermissionId
                );
            }
        }
    }
}
