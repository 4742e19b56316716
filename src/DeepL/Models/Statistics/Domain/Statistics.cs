using System.Globalization;
using DeepL.Models.DocumentTranslation;

namespace DeepL.Models.Statistics.Domain
{
    public enum ViewOpenedKind
    {
        MainWindow,
        BeforeChoose,
        WindowText,
        WindowDocument,
        Ocr,
        Tray,
        DocumentsTranslationPdfDataPrivacyDialog
    }

    public enum DocumentTranslationStatisticKind
    {
        Translate,
        OutcomeSuccess,
        TryProClicked,
        UpgradeSubscriptionClicked,
        OpenTranslationClicked,
        AbortTranslationClicked,
        RetryTranslationClicked,
        RemoveTranslationClicked,
        PdfDocumentChosen,
        RemoveThisDocument
    }

    public enum DocumentTranslationGlossaryChoice
    {
        None,
        NotLoaded,
        Selected
    }

    public enum FormalityStatistic
    {
        Default,
        Formal,
        Informal
    }

    public sealed record ViewOpenedStatistic(ViewOpenedKind ViewOpenedKind);

    public sealed record PdfFileDroppedStatistic(ViewOpenedKind ViewOpenedKind);

    public sealed record DocumentTranslationAmountStatistic(ViewOpenedKind ViewOpenedKind, int Amount);

    public sealed record DocumentTranslationStatistic(
        DocumentTranslationStatisticKind Kind,
        ViewOpenedKind ViewOpenedKind,
        DocumentTranslationStatisticData Data = null);

    public sealed record DocTransGlossaryStatistic(DocTransGlossaryStatistic.Kind StatisticKind)
    {
        public enum Kind
        {
            GlossaryOpened,
            GlossarySelected
        }
    }

    public sealed record PdfConsentStatistic(PdfConsentStatistic.ConsentType Consent, PdfConsentStatistic.ClickedButton Button)
    {
        public enum ConsentType
        {
            Privacy
        }

        public enum ClickedButton
        {
            Confirm,
            Cancel,
            Save,
            NoticeCancel,
            SaveConfirmationCancel,
            SaveConfirmationContinue,
            TeamAdminRestrictionNoticeCancel,
            VisitTranslationSettings,
            MemberTeamRestriction,
            WrittenAuthorizationRestrictionNoticeCancel,
            VisitSalesPage
        }
    }

    public sealed class DocumentTranslationStatisticData
    {
        public string FileExtension { get; }
        public CultureInfo Language { get; }
        public DocumentErrorKind? ErrorKind { get; }
        public long? FileSize { get; }
        public long? TranslatedCharacters { get; }
        public long? ElapsedTranslationTimeMillis { get; }
        public FormalityStatistic? Formality { get; }
        public DocumentTranslationGlossaryChoice? GlossaryChoice { get; }

        public DocumentTranslationStatisticData(
            string fileExtension,
            CultureInfo language = null,
            DocumentErrorKind? errorKind = null,
            long? fileSize = null,
            long? translatedCharacters = null,
            long? elapsedTranslationTimeMillis = null,
            FormalityStatistic? formality = null,
            DocumentTranslationGlossaryChoice? glossaryChoice = null)
        {
            FileExtension = fileExtension;
            Language = language;
            ErrorKind = errorKind;
            FileSize = fileSize;
            TranslatedCharacters = translatedCharacters;
            ElapsedTranslationTimeMillis = elapsedTranslationTimeMillis;
            Formality = formality;
            GlossaryChoice = glossaryChoice;
        }
    }
}
