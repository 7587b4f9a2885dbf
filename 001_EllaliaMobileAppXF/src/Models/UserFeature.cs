namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A feature enabled for the account; the constants are the feature names the app checks.
    /// </summary>
    public class UserFeature
    {
        public const string PayMember = "PayMember";
        public const string ProcessSale = "ProcessSale";
        public const string Dashboard = "Dashboard";

        public string Name { get; set; }
    }
}
