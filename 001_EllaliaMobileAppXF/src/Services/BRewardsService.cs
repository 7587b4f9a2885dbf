using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;
using MvvmCross;

namespace Ellalia.Mobile.AppXF.Services
{
    /// <summary>
    /// The bRewards programme: the member's agreement, bPoints activity and business referrals.
    /// </summary>
    public class BRewardsService : IBRewardsService
    {
        private const string AgreementType = "bRewards";

        private IWebService WebService => Mvx.IoCProvider.Resolve<IWebService>();

        public async Task<AgreementDto> GetAgreement()
        {
            return (await WebService.GetAgreement(AgreementType)).Content;
        }

        // CanViewMyStatement is not on the wire: it is the member's statement access.
        public async Task<RewardActivityDto> GetbPointsTransactions()
        {
            var activity = (await WebService.GetbPointsTransactions()).Content;
            if (activity != null)
                activity.CanViewMyStatement = await Mvx.IoCProvider.Resolve<IUserService>().CanUserViewMyBCStatement();
            return activity;
        }

        public async Task<bool> AddAgreement()
        {
            return (await WebService.AddAgreement(AgreementType)).Content;
        }

        public async Task<bool> AddReferral(MemberReferralDto memberReferral)
        {
            return (await WebService.AddReferral(memberReferral)).Content;
        }
    }
}
