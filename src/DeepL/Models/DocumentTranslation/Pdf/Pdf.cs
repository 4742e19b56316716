using System.Threading;
using System.Threading.Tasks;

namespace DeepL.Models.DocumentTranslation.Pdf
{
    public enum PdfTranslateStrategy
    {
        Ask,
        Default = Ask,
        UsePdfOcrTranslation,
        OcrThenDocumentTranslate = UsePdfOcrTranslation,
        UseDocumentTranslationFlow,
        DocumentTranslateOnly = UseDocumentTranslationFlow,
        FirstAskThenUse
    }

    public enum PdfTranslateStrategyChoiceResponse
    {
        Cancel,
        Ocr,
        DocumentTranslate
    }

    public enum PdfFeatureStatus
    {
        Enabled,
        MissingAccountApproval,
        MissingTeamApproval,
        Disabled
    }

    public enum AskForConfirmationResult
    {
        AlreadyConfirmed,
        ConfirmAlways,
        NotAccepted,
        Failed
    }

    public interface IPdfApprovalService
    {
        Task<PdfFeatureStatus> GetPdfFeatureStatusAsync();
        Task SetPdfFeatureAccountConsentAsync(bool consent, CancellationToken token = default);
    }

    public interface IPrivacyPolicyConfirm
    {
        Task<AskForConfirmationResult> AskUserForDataPrivacyConfirm();
        Task SavePdfFeatureAccountConsentAsync(CancellationToken token = default);
    }
}
