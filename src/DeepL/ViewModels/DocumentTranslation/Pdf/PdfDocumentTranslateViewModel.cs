/*
 * Decides whether a PDF may be sent for document translation, shows the notice that fits the
 * user's consent state, and returns an AskForConfirmationResult. Users who are not logged in get
 * the data privacy notice directly. For logged-in users, the feature status from the PDF approval
 * service selects a path, and team role comes from the user identity or, failing that, from the
 * translation quotas. The notice paths publish a view-opened statistic and then one or more button
 * statistics. The class also saves or undoes account consent and re-raises IsLoggedIn on every
 * user change.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DeepL.Models.Account;
using DeepL.Models.DocumentTranslation;
using DeepL.Models.DocumentTranslation.Pdf;
using DeepL.Models.Statistics.Domain;
using DeepL.NativeApps.Windows.Texts;
using DeepL.Utilities.Events;
using DeepL.Utilities.Extensions;
using DeepL.Utilities.Logging;
using DeepL.ViewModels.Dialogs.Display;
using DeepL.ViewModels.Helper;
using DeepL.ViewModels.Notifications;

namespace DeepL.ViewModels.DocumentTranslation.Pdf
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class PdfDocumentTranslateViewModel : ViewModelBase, IPrivacyPolicyConfirm
    {
        private readonly ILoginFacade loginFacade;
        private readonly IDisplayPdfNotice displayPdfNotice;
        private readonly IPdfApprovalService pdfApprovalService;
        private readonly IDocumentTranslate documentTranslate;
        private readonly ILogger logger;
        private readonly IEventPublisher eventPublisher;
        private readonly IDisplayExternalSites displayExternalSites;
        public ICommand ShowPrivacyPolicyCommand { get; }
        public ICommand ShowTranslationSettingsCommand { get; }
        /// <summary>
        /// True only while SavePdfFeatureAccountConsentAsync is waiting on the approval service.
        /// </summary>
        private bool isSavingConsent;
        public bool IsSavingConsent
        {
            get => isSavingConsent;
            private set => SetAndRaisePropertyChanged(ref isSavingConsent, value);
        }
        /// <summary>
        /// Read live from the login facade; its change notification comes from the user-change
        /// subscription.
        /// </summary>
        public bool IsLoggedIn => loginFacade.CurrentUser.IsLoggedIn;

        public PdfDocumentTranslateViewModel(
            ILoginFacade loginFacade,
            IDisplayPdfNotice displayPdfNotice,
            IPdfApprovalService pdfApprovalService,
            IDocumentTranslate documentTranslate,
            ILogger logger,
            IEventPublisher eventPublisher,
            IDisplayExternalSites displayExternalSites)
        {
            this.loginFacade = loginFacade;
            this.displayPdfNotice = displayPdfNotice;
            this.pdfApprovalService = pdfApprovalService;
            this.documentTranslate = documentTranslate;
            this.logger = logger;
            this.eventPublisher = eventPublisher;
            this.displayExternalSites = displayExternalSites;

            ShowPrivacyPolicyCommand = new SimpleCommand(displayExternalSites.ShowPrivacyPolicy);
            ShowTranslationSettingsCommand = new SimpleCommand(displayExternalSites.ShowTranslationSettings);

            // Every user change re-raises IsLoggedIn so bindings reread it.
            loginFacade.ObserveUserChanges.Subscribe(OnCurrentUserChanged);
        }

        public async Task<AskForConfirmationResult> AskUserForDataPrivacyConfirm()
        {
            // Without an account there is no stored approval, so the approval service is not
            // queried.
            if (!IsLoggedIn)
            {
                return AskFreeUserForDataPrivacyConfirm();
            }

            try
            {
                // ConfigureAwait(true) continues on the captured context, where the notice dialogs
                // are then shown.
                switch (await pdfApprovalService.GetPdfFeatureStatusAsync().ConfigureAwait(true))
                {
                    case PdfFeatureStatus.Enabled:
                        return AskForConfirmationResult.AlreadyConfirmed;
                    case PdfFeatureStatus.MissingAccountApproval:
                        return AskProUserForDataPrivacyConfirm();
                    case PdfFeatureStatus.MissingTeamApproval:
                        return await ShowMissingTeamApproval().ConfigureAwait(true);
                    // A disabled feature gives team members the team restriction notice; admins
                    // and users with no team get the written authorization notice.
                    case PdfFeatureStatus.Disabled:
                        return await DetermineUserTeamStatusAsync().ConfigureAwait(true) == TeamStatus.Member
                            ? ShowMissingTeamApprovalForMember()
                            : ShowMissingNda();
                    default:
                        return AskForConfirmationResult.NotAccepted;
                }
            }
            catch (Exception ex)
            {
                logger.Warning("Could not get status of pdf confirmation: {Exception}", ex);
                return AskForConfirmationResult.Failed;
            }
        }

        private AskForConfirmationResult AskFreeUserForDataPrivacyConfirm()
        {
            SendPdfConsentDialogStatistic();
            // Any response other than Cancel counts as confirmation, and a confirmed free user
            // gets ConfirmAlways.
            var confirmed = displayPdfNotice.ShowDataPrivacyNotice() switch
            {
                PdfNoticeResponse.Cancel => false,
                _ => true
            };

            SendPdfConsentButtonStatistic(confirmed
                ? PdfConsentStatistic.ClickedButton.Confirm
                : PdfConsentStatistic.ClickedButton.Cancel);
            return confirmed
                ? AskForConfirmationResult.ConfirmAlways
                : AskForConfirmationResult.NotAccepted;
        }

        /// <summary>
        /// Used when the account approval is missing. Both ConfirmSaved and ConfirmFailed lead to a
        /// second save-confirmation dialog, and cancelling that dialog starts an undo of the
        /// account consent.
        /// </summary>
        private AskForConfirmationResult AskProUserForDataPrivacyConfirm()
        {
            SendPdfConsentDialogStatistic();
            var dataPrivacyNoticeResponse = displayPdfNotice.ShowDataPrivacyNotice();
            switch (dataPrivacyNoticeResponse)
            {
                case PdfNoticeResponse.ConfirmOnce:
                    SendPdfConsentButtonStatistic(PdfConsentStatistic.ClickedButton.Confirm);
                    break;
                case PdfNoticeResponse.Cancel:
                    SendPdfConsentButtonStatistic(PdfConsentStatistic.ClickedButton.NoticeCancel);
                    break;
                case PdfNoticeResponse.ConfirmSaved:
                case PdfNoticeResponse.ConfirmFailed:
                    SendPdfConsentButtonStatistic(PdfConsentStatistic.ClickedButton.Save);
                    var saveResponse = displayPdfNotice.ShowSaveConfirmation();
                    switch (saveResponse)
                    {
                        case PdfSaveConfirmationResponse.Cancel:
                            SendPdfConsentButtonStatistic(PdfConsentStatistic.ClickedButton.SaveConfirmationCancel);
                            // The undo runs without awaiting; its failure is only logged and shown
                            // as a notification.
                            UndoPdfFeatureAccountConsent();
                            break;
                        case PdfSaveConfirmationResponse.Continue:
                            SendPdfConsentButtonStatistic(PdfConsentStatistic.ClickedButton.SaveConfirmationContinue);
                            break;
                    }

                    break;
            }

            // Only a cancelled notice gives NotAccepted. ConfirmOnce, ConfirmSaved and
            // ConfirmFailed all give ConfirmAlways, even when the save confirmation was cancelled.
            return dataPrivacyNoticeResponse == PdfNoticeResponse.Cancel
                ? AskForConfirmationResult.NotAccepted
                : AskForConfirmationResult.ConfirmAlways;
        }

        /// <summary>
        /// Members and admins see different notices; any other status, including None from a failed
        /// quota lookup, is logged and reported as Failed.
        /// </summary>
        private async Task<AskForConfirmationResult> ShowMissingTeamApproval()
        {
            var teamStatus = await DetermineUserTeamStatusAsync().ConfigureAwait(true);
            switch (teamStatus)
            {
                case TeamStatus.Member:
                    return ShowMissingTeamApprovalForMember();
                case TeamStatus.Admin:
                    return ShowMissingTeamApprovalForAdmin();
                default:
                    logger.Warning("Unknown team status {Status} for privacy approval", teamStatus);
                    return AskForConfirmationResult.Failed;
            }
        }

        /// <summary>
        /// Returns NotAccepted for every response; choosing VisitTranslationSettings opens the
        /// settings page through the same command the view binds.
        /// </summary>
        private AskForConfirmationResult ShowMissingTeamApprovalForAdmin()
        {
            SendPdfConsentDialogStatistic();
            var response = displayPdfNotice.ShowPdfTeamAdminRestrictionNotice();
            switch (response)
            {
                case PdfTeamAdminRestrictionResponse.Cancel:
                    SendPdfConsentButtonStatistic(PdfConsentStatistic.ClickedButton.TeamAdminRestrictionNoticeCancel);
                    break;
                case PdfTeamAdminRestrictionResponse.VisitTranslationSettings:
                    SendPdfConsentButtonStatistic(PdfConsentStatistic.ClickedButton.VisitTranslationSettings);
                    ShowTranslationSettingsCommand.Execute(null);
                    break;
            }
            return AskForConfirmationResult.NotAccepted;
        }

        /// <summary>
        /// The notice offers no choice, so the same button statistic is recorded after it closes
        /// and the result is always NotAccepted.
        /// </summary>
        private AskForConfirmationResult ShowMissingTeamApprovalForMember()
        {
            SendPdfConsentDialogStatistic();
            displayPdfNotice.ShowPdfTeamRestrictionNotice();
            SendPdfConsentButtonStatistic(PdfConsentStatistic.ClickedButton.MemberTeamRestriction);
            return AskForConfirmationResult.NotAccepted;
        }

        /// <summary>
        /// Returns NotAccepted for every response; VisitSalesPage opens the sales site.
        /// </summary>
        private AskForConfirmationResult ShowMissingNda()
        {
            SendPdfConsentDialogStatistic();
            var response = displayPdfNotice.ShowPdfWrittenAuthorizationRequiredNotice();
            switch (response)
            {
                case PdfWrittenAuthorizationRequiredResponse.Cancel:
                    SendPdfConsentButtonStatistic(PdfConsentStatistic.ClickedButton.WrittenAuthorizationRestrictionNoticeCancel);
                    break;
                case PdfWrittenAuthorizationRequiredResponse.VisitSalesPage:
                    SendPdfConsentButtonStatistic(PdfConsentStatistic.ClickedButton.VisitSalesPage);
                    displayExternalSites.ShowSalesSite();
                    break;
            }
            return AskForConfirmationResult.NotAccepted;
        }

        /// <summary>
        /// The identity's team status is used when present and not None; otherwise the status is
        /// fetched from the quotas.
        /// </summary>
        private Task<TeamStatus> DetermineUserTeamStatusAsync() =>
            loginFacade.CurrentUser is IUserWithIdentity { TeamStatus: var teamStatus } && teamStatus != TeamStatus.None
                ? Task.FromResult(teamStatus)
                : DetermineUserTeamStatusViaQuotasAsync();

        /// <summary>
        /// Any failure maps to None, which ShowMissingTeamApproval reports as Failed and the
        /// Disabled path treats as a non-member.
        /// </summary>
        private async Task<TeamStatus> DetermineUserTeamStatusViaQuotasAsync()
        {
            try
            {
                var quotas = await documentTranslate.GetQuotas(CancellationToken.None)
                                                    .ConfigureAwait(true);
                return quotas.TeamStatus;
            }
            catch (Exception ex)
            {
                logger.Warning("Could not determine team status via quotas: {Exception}", ex);
                return TeamStatus.None;
            }
        }

        /// <summary>
        /// Started without awaiting, so the caller's result does not depend on whether the undo
        /// succeeds.
        /// </summary>
        private void UndoPdfFeatureAccountConsent()
        {
            if (!IsLoggedIn)
            {
                // User is not logged in, no account to save consent in
                return;
            }
            pdfApprovalService.SetPdfFeatureAccountConsentAsync(false)
                              .HandleException(ex =>
                              {
                                  logger.Warning("Exception during undoing pdf feature account consent: {Exception}", ex);
                                  eventPublisher.Publish(new Notification(Texts.doctrans_pdf_saved_fail));
                              });
        }

        /// <summary>
        /// Returns without doing anything when no user is logged in. ConfigureAwait(false) lets the
        /// continuation, including the reset in finally, run off the captured context. Errors are
        /// logged and rethrown to the caller.
        /// </summary>
        public async Task SavePdfFeatureAccountConsentAsync(CancellationToken token = default)
        {
            if (!IsLoggedIn)
            {
                // User is not logged in, no account to save consent in
                return;
            }

            try
            {
                IsSavingConsent = true;
                await pdfApprovalService.SetPdfFeatureAccountConsentAsync(true, token)
                                        .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.Warning("Exception during saving pdf feature account consent: {Exception}", ex);
                throw;
            }
            finally
            {
                IsSavingConsent = false;
            }
        }

        /// <summary>
        /// Every button statistic is filed under the privacy consent type.
        /// </summary>
        private void SendPdfConsentButtonStatistic(PdfConsentStatistic.ClickedButton clickedButton) =>
            eventPublisher.Publish(new PdfConsentStatistic(PdfConsentStatistic.ConsentType.Privacy,
                                                           clickedButton));

        /// <summary>
        /// Published once each time a consent-related notice is about to be shown.
        /// </summary>
        private void SendPdfConsentDialogStatistic()
            => eventPublisher.Publish(new ViewOpenedStatistic(ViewOpenedKind.DocumentsTranslationPdfDataPrivacyDialog));

        private void OnCurrentUserChanged(IUser user)
            => RaisePropertyChanged(nameof(IsLoggedIn));
    }
}
