/*
 * Gives the upload size limits shown for a file that is too large. Each limit comes from the
 * shared extension rules for one extension: .docx stands for generic files, plus HTML, TXT and PDF
 * for Pro, and PDF for free users.
 */
using DeepL.Models.DocumentTranslation;

namespace DeepL.ViewModels.DocumentTranslation
{
	internal class FileTooLargeViewModel : IFileTooLargeViewModel
	{
		/// <summary>
		/// The ".docx" extension is queried here to stand for the generic Pro limit.
		/// </summary>
		public int MaxAllowedFileSizeMiBForProGeneric => DocumentExtensions.GetMaxAllowedFileSizeForUploadMiB(".docx", forPro: true);

		public int MaxAllowedFileSizeMiBForProHtml => DocumentExtensions.GetMaxAllowedFileSizeForUploadMiB(".html", forPro: true);

		public int MaxAllowedFileSizeMiBForProTxt => DocumentExtensions.GetMaxAllowedFileSizeForUploadMiB(".txt", forPro: true);

		public int MaxAllowedFileSizeMiBForFreePdf => DocumentExtensions.GetMaxAllowedFileSizeForUploadMiB(".pdf", forPro: false);

		public int MaxAllowedFileSizeMiBForProPdf => DocumentExtensions.GetMaxAllowedFileSizeForUploadMiB(".pdf", forPro: true);
	}
}
