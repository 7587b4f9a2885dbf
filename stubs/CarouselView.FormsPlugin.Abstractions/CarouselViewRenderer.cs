// Stand-in for CarouselView.FormsPlugin.Android's start-up (not served here): no renderer draws the carousel.
namespace CarouselView.FormsPlugin.Android
{
    public class CarouselViewRenderer
    {
        public static void Init()
        {
        }
    }
}
