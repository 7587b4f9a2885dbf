/*
 * Handles the bRewards agreement, bPoints activity and referrals. The implementation also fills in
 * statement access.
 */
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface IBRewardsService
    {
        Task<AgreementDto> GetAgreement();

        Task<RewardActivityDto> GetbPointsTransactions();

        Task<bool> AddAgreement();

        Task<bool> AddReferral(MemberReferralDto memberReferral);
    }
}
