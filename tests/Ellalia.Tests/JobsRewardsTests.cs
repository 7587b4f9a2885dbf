/*
 * Tests of the bRewards flow, run through the app on a test phone against an in-process server.
 * Each test signs in as a member, opens the rewards screen and then works through one path: the
 * agreement and its guides, a business referral, the activity statement, redeeming, or the locked
 * and non-NZ/AU cases. OpenRewards sets the member's agreement flags on the server's shared State
 * under its Gate lock before signing in, so the screen starts in a known signed or unsigned state.
 * OpenReferral builds on OpenRewards(true), and TapRefused wraps a tap in a brief switch-off of
 * the member's BPointsEnabled flag so the server's refusal path can be seen before the same tap
 * succeeds.
 */
using System.Linq;
using Acr.UserDialogs;
using Activity = Android.App.Activity;
using Dialog = AiForms.Dialogs.Dialog;
using Ellalia.Mobile.AppXF.Constants;
using Ellalia.Mobile.AppXF.Controls;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.ViewModels;
using Ellalia.Mobile.Droid.Activities;
using EllaliaApi;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Ellalia.Tests
{
    public class JobsRewardsTests
    {
        /// <summary>
        /// Re-read on every access, so it always goes through TestPhone.Server to the current
        /// server state; tests change its members in place.
        /// </summary>
        private static EllaliaApi.State Server => TestPhone.Server.State;

        // The NZ member (the account signee) with the agreement unsigned or signed by all on the
        // server, then the dashboard's bRewards button.
        private static (Activity Top, BRewardsViewModel Rewards) OpenRewards(bool signed)
        {
            // The agreement object belongs to the server's member record, so writing its flags
            // here changes what the server answers to the app.
            var agreement = TestPhone.Member("nz@ellalia.test").Agreement;
            // The writes are made while holding the server state's Gate, so any other code that
            // takes the same lock never sees the two flags half changed.
            lock (Server.Gate)
                agreement.HasSigned = agreement.HasAccountSigneeSigned = signed;
            TapRewards(TestPhone.SignIn());
            var top = TestPhone.WaitForTop<BRewardsActivity>();
            var rewards = TestPhone.ViewModelOf<BRewardsViewModel>(top);
            // The agreement's flags are worked out once the statement check answers.
            TestPhone.WaitFor(() => TestPhone.OnMain(() => rewards.AgreementContent != null));
            // Every caller starts from the seeded balance of 1200 points, which the statement test
            // also checks.
            Assert.Equal(1200, rewards.BPoints);
            return (top, rewards);
        }

        // The dashboard's bRewards button, once its main buttons are built.
        private static void TapRewards(Activity dashboard)
        {
            var page = TestPhone.PageOf(dashboard);
            // The condition runs on the main thread through OnMain; the button is found by its
            // CommandParameter "rewards", the same code that Tap then uses.
            TestPhone.WaitFor(() => TestPhone.OnMain(() => TestPhone.Find<Button>(page, b => b.CommandParameter as string == "rewards") != null));
            TestPhone.Tap(page, "rewards");
        }

        // Taps the button with the NZ member's bRewards switched off on the server, which then
        // refuses the agreement and referrals, and waits for the alert of the refusal.
        private static void TapRefused(Page page, string code)
        {
            // The member is looked up again here because the flag lives on the server's member
            // record.
            var member = TestPhone.Member("nz@ellalia.test");
            member.BPointsEnabled = false;
            try
            {
                // Alerts shown so far are counted, so Skip(alerts) looks only at alerts raised
                // after this tap and an older Error_Other alert cannot satisfy the wait.
                var alerts = UserDialogs.Shown.Count;
                TestPhone.Tap(page, code);
                TestPhone.WaitFor(() => UserDialogs.Shown.Skip(alerts).Any(d => d.Message == AppResource.Error_Other));
            }
            finally
            {
                // Restored in finally, so the flag comes back on even when the wait throws, and
                // the caller's next tap of the same button reaches the accepting path.
                member.BPointsEnabled = true;
            }
        }

        /// <summary>
        /// Opens the rewards screen with the agreement signed, goes to the earn screen and taps the
        /// lead-type button whose code is passed in ("lead" or "introduction" in these tests), then
        /// returns the submit form's activity and view model.
        /// </summary>
        private static (Activity Top, BRewardsSubmitViewModel Form) OpenReferral(string leadType)
        {
            var (top, _) = OpenRewards(true);
            TestPhone.Tap(TestPhone.PageOf(top), "earnIcon");
            TestPhone.Tap(TestPhone.PageOf(TestPhone.WaitForTop<EarnBPointsActivity>()), leadType);
            top = TestPhone.WaitForTop<BRewardsSubmitActivity>();
            return (top, TestPhone.ViewModelOf<BRewardsSubmitViewModel>(top));
        }

        [Fact]
        public void TheSigneeReadsTheGuidesAndAcceptsTheAgreementWhichUnlocksEarnAndRedeem()
        {
            var (top, rewards) = OpenRewards(false);
            var page = TestPhone.PageOf(top);

            // Unsigned, earn, redeem and continue all start padlocked; continue stays untappable
            // until the terms checkbox is ticked.
            Assert.True(rewards.EarnRedeemActivityButtonsPadlocked);
            Assert.False(TestPhone.CanTap(page, "earnIcon") || TestPhone.CanTap(page, "redeemIcon") || TestPhone.CanTap(page, "continue"));
            Assert.True(rewards.ShowTAndCCheckbox);
            // The signee sees the checkbox text that also speaks for the cardholder.
            Assert.Equal(AppResource.IAndMyCardholderIAgree, rewards.IAgreeCheckboxText);

            TestPhone.Tap(page, "termsAndConditions");
            TestPhone.WaitFor(() => Dialog.Current is HtmlDialogAlert);
            // The dialog's binding context is read by reflection through its "Text" property and
            // must equal the agreement text seeded on the server.
            Assert.Equal(Server.Seed.Agreement, Dialog.Current.BindingContext.GetType().GetProperty("Text").GetValue(Dialog.Current.BindingContext));
            // Completing the notifier on the main thread closes the dialog; the lambda returns
            // true only because OnMain takes a function.
            TestPhone.OnMain(() => { Dialog.Current.DialogNotifier.Complete(); return true; });
            // Each tuple pairs a guide button's code with a getter for that guide's view flag; for
            // every guide, opening it must replace the main view and "back" must bring the main
            // view back.
            foreach (var (code, shown) in new (string, System.Func<bool>)[] { ("howToEarn", () => rewards.ShowEarnView), ("whatToRedeem", () => rewards.ShowRedeemView), ("howToStart", () => rewards.ShowHowToStartView) })
            {
                TestPhone.Tap(page, code);
                Assert.True(shown() && !rewards.ShowMainView);
                TestPhone.Tap(page, "back");
                Assert.True(rewards.ShowMainView && !shown());
            }

            // Ticking the terms box is what makes "continue" tappable.
            TestPhone.OnMain(() => rewards.IsTermsAndAgreementsChecked = true);
            // A signature the server refuses is alerted and leaves the screen locked.
            TapRefused(page, "continue");
            Assert.True(rewards.EarnRedeemActivityButtonsPadlocked);
            // The second tap runs with BPointsEnabled back on, so the server accepts the
            // signature.
            TestPhone.Tap(page, "continue");
            TestPhone.WaitFor(() => TestPhone.CanTap(page, "earnIcon") && TestPhone.CanTap(page, "redeemIcon") && TestPhone.CanTap(page, "activitiesIcon"));
            Assert.True(rewards.EarnAndRedeemActivityButtonsUnlocked);
            // The server's own record now shows the agreement signed, not just the screen.
            Assert.True(TestPhone.Member("nz@ellalia.test").Agreement.HasSigned);

            // Back from the rewards screen returns to the dashboard.
            TestPhone.Tap(page, "back");
            TestPhone.WaitForTop<DashboardActivity>();
        }

        [Fact]
        public void AReferredBusinessWithItsIndustryIsSentToTheServer()
        {
            var (top, form) = OpenReferral("lead");
            var page = TestPhone.PageOf(top);

            TestPhone.OnMain(() =>
            {
                form.TheirBusinessName = "Kauri Joinery";
                form.TheirContactFirstName = "Mere";
                form.TheirContactSurname = "Tane";
                form.TheirContactNumber = "095551234";
                form.TheirEmailAddress = "mere@kauri.test";
                form.TheirSuburbBusiness = "Grey Lynn";
                // The lambda returns the assigned bool only to fit OnMain's function shape.
                return form.IsIHaveSpokenToMyContact = true;
            });
            TestPhone.Tap(page, "theirIndustry");
            TestPhone.WaitFor(() => Dialog.Current is ListviewDialog);
            // The user taps the "Retail" row.
            TestPhone.OnMain(() => TestPhone.Find<CollectionView>(Dialog.Current, _ => true).SelectedItem = "Retail");
            // The test waits for the picked row to reach the form's TheirIndustry before
            // submitting.
            TestPhone.WaitFor(() => form.TheirIndustry == "Retail");
            // A referral the server refuses is alerted and shows no success.
            TapRefused(page, "submit");
            Assert.False(form.ShowSuccessView);
            TestPhone.Tap(page, "submit");

            TestPhone.WaitFor(() => form.ShowSuccessView);
            // Body is indexed by name; the ?. steps let the wait keep polling instead of throwing
            // while no record carries a Prospect business name.
            TestPhone.WaitFor(() => Server.Records.Any(r => r.Kind == "Referral" && r.Body["Prospect"]?["BusinessName"]?.ToString() == "Kauri Joinery"));
            // The newest Referral record is read to check the industry, the referrer's card number
            // and the first contact's name.
            var body = Server.Records.Last(r => r.Kind == "Referral").Body;
            Assert.Equal("Retail", body["Prospect"]["Industry"].ToString());
            Assert.Equal(TestPhone.Member("nz@ellalia.test").CardNumber, body["Referrer"]["CardNumber"].ToString());
            Assert.Equal("Mere", body["Contacts"][0]["FirstName"].ToString());
            TestPhone.Tap(page, "back");
            TestPhone.WaitForTop<EarnBPointsActivity>();
        }

        [Fact]
        public void TheActivityStatementShowsThePointsAndARowsDescription()
        {
            var (top, _) = OpenRewards(true);

            TestPhone.Tap(TestPhone.PageOf(top), "activitiesIcon");

            top = TestPhone.WaitForTop<ActivityStatementActivity>();
            var statement = TestPhone.ViewModelOf<ActivityStatementViewModel>(top);
            // The account number is the NZ member's, the same one printed in the sale QR code.
            Assert.Equal("100001640001", statement.AccountNumber);
            Assert.Equal(1200, statement.BPoints);
            // Assert.Equal on sequences compares in order, so the statement must list "Referral
            // bonus" before "Trade reward".
            Assert.Equal(new[] { "Referral bonus", "Trade reward" }, statement.Transactions.Select(t => t.TransactionDescription));
            // Selecting the second row, "Trade reward", shows an alert with its description.
            TestPhone.OnMain(() => TestPhone.Find<ListView>(TestPhone.PageOf(top), _ => true).SelectedItem = statement.Transactions[1]);
            Assert.Equal("Trade reward", UserDialogs.Shown.Last().Message);
            // After the alert, the view model's selection is back to null.
            Assert.Null(statement.SelectedTransaction);
        }

        [Fact]
        public void RedeemOpensTheRewardsStore()
        {
            var (top, _) = OpenRewards(true);

            TestPhone.Tap(TestPhone.PageOf(top), "redeemIcon");

            // The redeem button opens the browser at the store URL constant, recorded in
            // Browser.OpenedUrls.
            TestPhone.WaitFor(() => Browser.OpenedUrls.LastOrDefault() == UrlConstants.bRewardsRedeemUrl);
        }

        [Fact]
        public void RedeemIsLockedUntilTheSigneeSignsAndOutsideNzAndAuTheReferralPageOpens()
        {
            // The AU member's agreement is not yet signed by the account signee, so earn is
            // unlocked but redeem shows its locked text.
            TapRewards(TestPhone.SignIn("au@ellalia.test", "Roo123!"));
            var top = TestPhone.WaitForTop<BRewardsActivity>();
            var rewards = TestPhone.ViewModelOf<BRewardsViewModel>(top);
            TestPhone.WaitFor(() => TestPhone.OnMain(() => rewards.ShowRedeemLockedText));
            Assert.True(rewards.EarnUnlockedAndRedeemButtonPadlocked);
            Assert.False(TestPhone.CanTap(TestPhone.PageOf(top), "redeemIcon"));
            // Counting opened URLs before and after shows the padlocked redeem tap opened nothing.
            var opened = Browser.OpenedUrls.Count;
            TestPhone.Tap(TestPhone.PageOf(top), "redeemIcon");
            Assert.Equal(opened, Browser.OpenedUrls.Count);

            // A ZA member, outside NZ and AU, picks "refer a business" from the side menu; the
            // external refer page opens in the browser while the app stays on the dashboard.
            TestPhone.PickSideMenu(TestPhone.SignIn("za@ellalia.test", "Cape123!"), m => m.Code == CodeEnum.referABusiness);
            TestPhone.WaitFor(() => Browser.OpenedUrls.LastOrDefault() == "https://www.ellalia.test/refer");
            Assert.IsType<DashboardActivity>(Android.App.Application.TopActivity);
        }

        [Fact]
        public void TheReferralFormChecksEachFieldAndTheConfirmationOfItsLeadType()
        {
            var (top, form) = OpenReferral("introduction");
            var page = TestPhone.PageOf(top);
            // Referral records are counted before the form is used, so the final assert shows
            // nothing reached the server.
            var referrals = Server.Records.Count(r => r.Kind == "Referral");

            // "09 abc" is not a valid number; leaving the field runs the phone check.
            TestPhone.OnMain(() => form.TheirContactNumber = "09 abc");
            TestPhone.Leave(page, "phone");
            Assert.True(form.IsPhoneMissing);
            TestPhone.OnMain(() => form.TheirEmailAddress = "mere@");
            TestPhone.Leave(page, "email");
            Assert.True(form.IsEmailMissing);
            // An untouched field is not flagged until submit.
            Assert.False(form.IsBusinessNameMissing);

            TestPhone.Tap(page, "submit");
            // Submit flags every empty required field and the unticked confirmation that goes with
            // the introduction lead type, and shows no success.
            Assert.True(form.IsBusinessNameMissing && form.IsFirstnameMissing && form.IsSurnameMissing && form.IsSuburbMissing && form.IsIndustryMissing);
            Assert.True(form.ShowIntroductionCheckboxError);
            Assert.False(form.ShowSuccessView);

            // Clear empties the fields and resets their errors.
            TestPhone.Tap(page, "clear");
            Assert.True(form.TheirContactNumber == null && !form.IsPhoneMissing && !form.ShowIntroductionCheckboxError);
            Assert.Equal(referrals, Server.Records.Count(r => r.Kind == "Referral"));
        }
    }
}
