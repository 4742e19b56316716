/*
 * Turns a document's error state into a localized message for the user. Documents whose status is
 * not Error get an empty string. Otherwise the error kind selects a text resource, and some texts
 * are filled with the target language name, the Pro size limit or the file extension. The login
 * facade is read each time a message is built, and only to choose between the two character-limit
 * texts.
 */
using DeepL.Models.Account;
using DeepL.Models.DocumentTranslation;
using DeepL.Models.Localization;
using DeepL.NativeApps.Windows.Texts;

namespace DeepL.ViewModels.DocumentTranslation
{
	internal class DocumentTranslationErrorMessageMapper : IDocumentTranslationErrorMessageMapper
	{
		/// <summary>
		/// Used to turn the document's target culture into a localized language name for the
		/// equal-languages message.
		/// </summary>
		private readonly ICultures cultures;
		/// <summary>
		/// Read when a message is built, so the character-limit text follows the login state at
		/// that moment.
		/// </summary>
		private readonly ILoginFacade loginFacade;

		public DocumentTranslationErrorMessageMapper(ICultures cultures, ILoginFacade loginFacade)
		{
			this.cultures = cultures;
			this.loginFacade = loginFacade;
		}

		public string Map(Document document)
		{
			// Callers can bind the result directly, because any non-error status, including Done,
			// gives an empty string here.
			if (document.Status.Status != Status.Error)
				return string.Empty;

			// When DocumentError is null, the null-conditional gives null, which matches no named
			// kind and falls through to the generic translation error text at the end.
			return document.Status.DocumentError?.Kind switch
			{
				DocumentErrorKind.UnsupportedSourceTargetCombination =>
					string.Format(Texts.doctrans_error_languages_equal, cultures.GetLocalizedLanguageName(document.TargetLanguage)),
				DocumentErrorKind.FileTooLarge =>
					string.Format(Texts.doctrans_error_file_too_big, document.GetMaxAllowedFileSizeForUploadMiB(forPro: true)),
				DocumentErrorKind.DocumentNotFound =>
					Texts.doctrans_document_not_found,
				DocumentErrorKind.FileTypeProOnly =>
					Texts.documents_error_fileType_proOnly,
				DocumentErrorKind.ClientPermissionDenied =>
					Texts.documents_error_client_permissionDenied,
				DocumentErrorKind.TranslationFreePlanExhausted =>
					Texts.documents_error_translation_freeUserResourceExhausted,
				DocumentErrorKind.TranslationTeamPlanExhausted =>
					Texts.documents_error_translation_teamResourceExhausted,
				DocumentErrorKind.RejectedExtension =>
					string.Format(Texts.doctrans_error_extension_not_supported, document.Extension),
				DocumentErrorKind.NetworkError =>
					Texts.doctrans_error_download_failed,
				DocumentErrorKind.InvalidGlossary =>
					Texts.doctrans_error_invalid_glossary,
				DocumentErrorKind.GenericUploadError =>
					Texts.documents_error_client_uploadFailed,
				DocumentErrorKind.ZeroFileSizeError =>
					Texts.documents_error_client_fileSizeZero,
				DocumentErrorKind.TranslationLanguageIsNotSupported =>
					Texts.documents_error_translation_languageIsNotSupported,
				DocumentErrorKind.TranslationTooManyErrorsInDocument =>
					Texts.documents_error_translation_tooManyErrorsInDocument,
				DocumentErrorKind.TranslationTooLargeParagraph =>
					Texts.documents_error_translation_tooLargeParagraph,
				DocumentErrorKind.TranslationInternalError =>
					Texts.documents_error_translation_internal,
				DocumentErrorKind.GenericDownloadError =>
					Texts.documents_error_client_downloadFailed,
				DocumentErrorKind.UnknownError =>
					Texts.documents_error_translation_unknown,
				DocumentErrorKind.TranslationPdfEncrypted =>
					Texts.documents_error_translation_pdfEncrypted,
				DocumentErrorKind.TranslationTooManyCharacters =>
					loginFacade.CurrentUser.IsLoggedIn
						? Texts.documents_error_translation_tooManyCharacters_pro
						: Texts.documents_error_translation_tooManyCharacters_free,
				DocumentErrorKind.TranslationFailedToOpen =>
					Texts.documents_error_translation_failedToOpen,
				DocumentErrorKind.TranslationUnsupportedEncoding =>
					Texts.documents_error_translation_unsupportedEncoding,
				DocumentErrorKind.InflightLimitReached =>
					Texts.doctrans_error_inflight_limit_reached,
				DocumentErrorKind.TooManyNonDownloadedDocuments =>
					Texts.doctrans_error_too_many_nonDownloaded_documents,
				_ =>
					Texts.doctrans_translation_error,
			};
		}
	}
}
