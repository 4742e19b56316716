namespace DeepL.Models.DocumentTranslation
{
    public sealed class DocumentStatus
    {
        public Status Status { get; }
        public DocumentError DocumentError { get; }

        public DocumentStatus(Status status, DocumentError documentError = null)
        {
            Status = status;
            DocumentError = documentError;
        }
    }

    public sealed class DocumentError
    {
        public DocumentErrorKind Kind { get; }
        public string ErrorMessage { get; }
        public string Details { get; }
        public string DetailedErrorCode { get; }

        public DocumentError(DocumentErrorKind kind, string errorMessage, string details, string detailedErrorCode)
        {
            Kind = kind;
            ErrorMessage = errorMessage;
            Details = details;
            DetailedErrorCode = detailedErrorCode;
        }
    }

    public static class DocumentStatuses
    {
        public static DocumentStatus Failed(string errorMessage, string details, DocumentErrorKind kind, string errorCode) =>
            new DocumentStatus(Status.Failed, new DocumentError(kind, errorMessage, details, errorCode));
    }
}
