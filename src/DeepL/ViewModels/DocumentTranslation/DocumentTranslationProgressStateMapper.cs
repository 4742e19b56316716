/*
 * Reduces the detailed document status to the coarser progress state the list shows. A queued
 * upload is pending. Uploading, requested, translating, downloading and downloaded all count as
 * translating. Done, Canceled, and failed cover the rest: Error, Deleted and any status not
 * listed.
 */
using DeepL.Models.DocumentTranslation;

namespace DeepL.ViewModels.DocumentTranslation
{
	internal class DocumentTranslationProgressStateMapper : IDocumentTranslationProgressStateMapper
	{
		public DocumentTranslationProgressState Map(Document document)
		{
			switch (document.Status.Status)
			{
				case Status.UploadQueued:
					return DocumentTranslationProgressState.Pending;

				case Status.UploadingTarget:
					return DocumentTranslationProgressState.Translating;

				case Status.Requested:
					return DocumentTranslationProgressState.Translating;

				case Status.Translating:
					return DocumentTranslationProgressState.Translating;

				case Status.Done:
					return DocumentTranslationProgressState.Done;

				case Status.Error:
					return DocumentTranslationProgressState.Failed;

				case Status.Deleted:
					return DocumentTranslationProgressState.Failed;

				case Status.Canceled:
					return DocumentTranslationProgressState.Cancelled;

				// Downloading and Downloaded still show as translating, so only Done reports
				// completion.
				case Status.Downloading:
					return DocumentTranslationProgressState.Translating;

				case Status.Downloaded:
					return DocumentTranslationProgressState.Translating;

				// Any status not named above is shown as failed.
				default:
					return DocumentTranslationProgressState.Failed;
			}
		}
	}
}
