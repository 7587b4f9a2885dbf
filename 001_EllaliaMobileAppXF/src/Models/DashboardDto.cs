namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// Reward points shown on the dashboard and whether they are enabled.
    /// </summary>
    public class DashboardDto
    {
        public int BPoints { get; set; }

        public bool BPointsEnabled { get; set; }
    }
}
