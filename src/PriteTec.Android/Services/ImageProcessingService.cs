/*
 * Re-encodes image bytes as a JPEG at quality 30 and returns the new bytes.
 */
using Android.Graphics;
using System.IO;
using PriteTec.Core.Services;
using Android.App;

namespace PriteTec.Droid.Services
{
    public class ImageProcessingService : IImageProcessingService
    {
        private readonly Activity _activity;

        public ImageProcessingService(Activity activity)
        {
            _activity = activity;
        }

        public byte[] CompressImage(byte[] data)
        {
            // The using declaration disposes the bitmap when the method returns.
            using var bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
            using (var ms = new MemoryStream())
            {
                // The quality scale runs from 0 to 100, so 30 trades a lot of detail for size.
                // JPEG also drops any transparency.
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 30, ms);
                return ms.ToArray();
            }
            
        }
    }
}
