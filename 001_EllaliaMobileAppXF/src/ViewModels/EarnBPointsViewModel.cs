/*
 * Lets the user pick how to earn bRewards points. Each of the three button codes opens
 * BRewardsSubmitViewModel with the matching LeadTypeEnum, and any other code goes to the base
 * handler.
 */
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.OtherResources;
using Ellalia.Mobile.AppXF.Resources;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class EarnBPointsViewModel : BaseViewModel
    {

        protected override string VmName => "EarnBPointsViewModel";


        public EarnBPointsViewModel()
        {
            LeftImageHeader = Images.ic_idcard;
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.bRewardsCaps;
        }

        public override void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                // The three cases differ only in the enum value, which
                // BRewardsSubmitViewModel.Prepare uses to show a single checkbox and clear the
                // introduction choice to -1.
                case "lead":
                    // Navigate is not awaited, so this method returns as soon as navigation has
                    // started.
                    NavigationService.Navigate<BRewardsSubmitViewModel, BRewardsSubmitParams>(new BRewardsSubmitParams
                    {
                        EarnBPointsType = LeadTypeEnum.Lead
                    });
                    break;
                case "introduction":
                    NavigationService.Navigate<BRewardsSubmitViewModel, BRewardsSubmitParams>(new BRewardsSubmitParams
                    {
                        EarnBPointsType = LeadTypeEnum.Introduction
                    });
                    break;
                case "induction":
                    NavigationService.Navigate<BRewardsSubmitViewModel, BRewardsSubmitParams>(new BRewardsSubmitParams
                    {
                        EarnBPointsType = LeadTypeEnum.Induction
                    });
                    break;
                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }
    }
}
