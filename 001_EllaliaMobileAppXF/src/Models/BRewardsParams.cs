namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// What the bRewards screen opens with. RewardActivity may be null.
    /// </summary>
    public class BRewardsParams
    {
        public AgreementDto AgreementDto { get; set; }

        public RewardActivityDto RewardActivity { get; set; }
    }
}
