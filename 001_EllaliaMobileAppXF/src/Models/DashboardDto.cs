namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// Reward points shown on the dashboard and whether they are enabled, with the balance and
    /// credit limit already formatted by the server.
    /// </summary>
    public class DashboardDTO
    {
        public string Balance { get; set; }

        public string CreditLimit { get; set; }

        public int BPoints { get; set; }

        public bool BPointsEnabled { get; set; }
    }
}
