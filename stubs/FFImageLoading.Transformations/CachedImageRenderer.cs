// Stand-in for FFImageLoading.Forms.Platform's Android start-up (not served here): nothing draws images here.
namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
