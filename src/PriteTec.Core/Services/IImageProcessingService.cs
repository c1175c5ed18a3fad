/*
 * Compresses image data, taking and returning raw bytes.
 */
namespace PriteTec.Core.Services
{
    public interface IImageProcessingService
    {
        byte[] CompressImage(byte[] data);
    }
}
