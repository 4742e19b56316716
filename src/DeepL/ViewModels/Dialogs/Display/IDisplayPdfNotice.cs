/*
 * Declares the dialogs shown around PDF translation and the answer each one can return. Every
 * answer enum lists Cancel first, so Cancel has the underlying value 0 and default(T) reads as
 * Cancel.
 */
namespace DeepL.ViewModels.Dialogs.Display
{
    public enum PdfNoticeResponse
    {
        Cancel,
        ConfirmOnce,
        ConfirmSaved,
        ConfirmFailed
    }

    public enum PdfSaveConfirmationResponse
    {
        Cancel,
        Continue
    }

    public enum PdfTeamAdminRestrictionResponse
    {
        Cancel,
        VisitTranslationSettings
    }

    public enum PdfWrittenAuthorizationRequiredResponse
    {
        Cancel,
        VisitSalesPage
    }

    public interface IDisplayPdfNotice
    {
        PdfNoticeResponse ShowDataPrivacyNotice();
        PdfSaveConfirmationResponse ShowSaveConfirmation();
        PdfTeamAdminRestrictionResponse ShowPdfTeamAdminRestrictionNotice();
        /// <summary>
        /// Returns void, so the caller gets no user choice back from this notice.
        /// </summary>
        void ShowPdfTeamRestrictionNotice();
        PdfWrittenAuthorizationRequiredResponse ShowPdfWrittenAuthorizationRequiredNotice();
    }
}
