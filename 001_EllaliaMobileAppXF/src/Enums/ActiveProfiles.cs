/*
 * Four profile names whose implicit values run from 0 (Test) to 3 (Live).
 */
namespace Ellalia.Mobile.AppXF.Enums
{
    public enum ActiveProfiles
    {
        Test,
        Feature,
        PreProd,
        Live
    }
}
