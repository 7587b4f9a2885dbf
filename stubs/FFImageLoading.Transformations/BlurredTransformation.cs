// Stand-in for FFImageLoading.Transformations (not served here): the blur transformation the Android head keeps from the linker; nothing draws images here.
namespace FFImageLoading.Transformations
{
    public class BlurredTransformation
    {
    }
}
