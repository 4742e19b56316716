namespace DeepL.Models.DocumentTranslation
{
    // Both mappers name the states in their own words: the aliases give them one value each.
    public enum Status
    {
        Init,
        UploadQueued = Init,
        Uploaded,
        UploadingTarget,
        Queued,
        Requested = Queued,
        Translating,
        Done,
        Downloading,
        Downloaded,
        Failed,
        Error = Failed,
        Cancelling,
        Cancelled,
        Canceled = Cancelled,
        Removed,
        Deleted = Removed,
        Disabled
    }

    public enum DocumentErrorKind
    {
        UnknownError,
        FileTooLarge,
        FileReadingFailed,
        FileTypeProOnly,
        RejectedExtension,
        ZeroFileSizeError,
        DocumentNotFound,
        QuotaExceeded,
        QueuingFailure,
        TooManyRequestsFailure,
        TooManyRequestsQuota,
        TooManyRequestsQuotaLight,
        TooManyChunks,
        TooManyTextsInFile,
        TooManyNonDownloadedDocuments,
        InflightLimitReached,
        TextExtractionFailed,
        LanguageDetectionFailed,
        UnexpectedSourceLanguage,
        UnsupportedSourceTargetCombination,
        GlossaryNotCompatible,
        InvalidGlossary,
        ClientPermissionDenied,
        NetworkError,
        GenericUploadError,
        GenericDownloadError,
        TranslationFailure,
        TranslationFreePlanExhausted,
        TranslationTeamPlanExhausted,
        TranslationLanguageIsNotSupported,
        TranslationLanguageNotSupported = TranslationLanguageIsNotSupported,
        TranslationTooManyErrorsInDocument,
        TranslationTooLargeParagraph,
        TranslationInternalError,
        TranslationPdfEncrypted,
        TranslationTooManyCharacters,
        TranslationFailedToOpen,
        TranslationUnsupportedEncoding,
        TranslationUnknownGlossary
    }
}
