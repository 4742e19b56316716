/*
 * Builds the title, description and upgrade button for the dialog shown when a document selection
 * exceeds the quota. The constructor sorts the current user into at most one of three roles, each
 * limited to products that are not Ultimate: single, team member or team admin. A user without
 * identity, or with an Ultimate product, fits no role. Title, Description and ShowUpgradeButton
 * then choose texts and visibility from the role and the remaining count.
 */
using System.Windows.Input;
using DeepL.Models.Account;
using DeepL.NativeApps.Windows.Texts;
using DeepL.ViewModels.Dialogs.Display;
using DeepL.ViewModels.Helper;

namespace DeepL.ViewModels.DocumentTranslation.Quota
{
    public class DocumentQuotaReachedViewModel : ViewModelBase
    {
        private static readonly string proCta = "doctrans-upgrade";
        private readonly long remainingTranslations;
        private readonly bool isSingleProUser;
        private readonly bool isTeamMemberProUser;
        private readonly bool isTeamAdminProUser;
        /// <summary>
        /// A user with no role sees the "too many at once" text, with non-breaking spaces made
        /// ordinary. Any role sees the remaining count in place of {0}. For example, with 2
        /// remaining the title reads with "2".
        /// </summary>
        public string Title => (!isSingleProUser && !isTeamAdminProUser && !isTeamMemberProUser
            ? Texts.doctrans_error_too_many_translations_at_once.Replace("\u00A0", " ")
            : Texts.doctrans_error_onlyTranslationsLeft.Replace("{0}", $"{remainingTranslations}"));
        /// <summary>
        /// There are three cases. A user with no role gets "select fewer", showing the count. A
        /// team member gets "need more translations". A single user or team admin gets the other
        /// "select fewer" text, showing the count.
        /// </summary>
        public string Description => (!isSingleProUser && !isTeamAdminProUser
            ? (!isTeamMemberProUser ? Texts.doctrans_error_please_select_fewer_documents.Replace("{0}", $"{remainingTranslations}").Replace("\u00A0", " ") : Texts.doctrans_error_needMoreTranslations)
            : Texts.doctrans_error_selectFewerDocuments.Replace("{0}", $"{remainingTranslations}"));
        public bool ShowUpgradeButton => isSingleProUser || isTeamAdminProUser;
        public ICommand ShowUpgradeCommand { get; }

        public DocumentQuotaReachedViewModel(
          long remainingTranslations,
          ILoginFacade loginFacade,
          IDisplayExternalSites displayExternalSites)
        {
            this.remainingTranslations = remainingTranslations;
            // A user that is not an IUserWithIdentity leaves all three flags false.
            if (loginFacade.CurrentUser is IUserWithIdentity currentUser)
            {
                isSingleProUser = currentUser.TeamStatus == TeamStatus.Single && !IsUltimate(currentUser.AccountProduct);
                isTeamMemberProUser = currentUser.TeamStatus == TeamStatus.Member && !IsUltimate(currentUser.AccountProduct);
                isTeamAdminProUser = currentUser.TeamStatus == TeamStatus.Team && !IsUltimate(currentUser.AccountProduct);
            }
            ShowUpgradeCommand = new SimpleCommand(() => displayExternalSites.ShowProSite(proCta));
        }

        /// <summary>
        /// Counts FreeUltimate and ProUltimate as Ultimate. Either one rules the user out of every
        /// role above.
        /// </summary>
        private static bool IsUltimate(AccountProduct product) => product == AccountProduct.FreeUltimate || product == AccountProduct.ProUltimate;
    }
}
