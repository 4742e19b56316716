/*
 * Wraps one Document for the document translation list. It exposes the file details and derives
 * progress, button state, error message and error flags from the document's status and the user's
 * login state. Two subscriptions rerun UpdateStates: one on the document's Status and
 * DetectedSourceLanguage, and one on user changes delivered on the main scheduler. The constructor
 * also runs it once for the starting values. Both subscriptions live in a composite disposable
 * that Dispose releases. The scheduler methods pass the wrapped document to a scheduler the caller
 * supplies.
 */
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Globalization;
using DeepL.Models.Account;
using DeepL.Models.DocumentTranslation;
using DeepL.Models.Glossary;
using DeepL.NativeApps.Windows.Texts;
using DeepL.ViewModels.Dialogs.Display;
using DeepL.ViewModels.DocumentTranslation.Glossary;
using DeepL.ViewModels.Experiments;
using DeepL.ViewModels.Helper;
using DeepL.Utilities;
using DeepL.Utilities.Extensions;
using DeepL.Utilities.Logging;
using DeepL.Utilities.Scheduling;

namespace DeepL.ViewModels.DocumentTranslation
{
	public class DocumentViewModel : ViewModelBase, IDisposable
	{
		/// <summary>
		/// Holds both constructor subscriptions, so disposing it stops all further state updates.
		/// </summary>
		private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();
		private readonly Document document;
		private readonly IDocumentTranslationErrorMessageMapper errorMessageMapper;
		private readonly IDocumentTranslationProgressStateMapper progressStateMapper;
		private readonly IDocumentTranslationButtonStateMapper buttonStateMapper;
		private readonly ILogger logger;
		private readonly IDna2911 dna2911;

		private static readonly string proCtaSize = "document-translation-size";

		public string FileName => document.FileName;
		public string FileSizeDisplay => document.GetSizeBytesForDisplay()??string.Empty;
		/// <summary>
		/// Uses IsLoggedIn each time it is read: a logged-in user gets the Pro limit for this
		/// document's type.
		/// </summary>
		public int MaxAllowedFileSizeMiB => document.GetMaxAllowedFileSizeForUploadMiB(forPro: IsLoggedIn);
		public int MaxAllowedFileSizeMiBForPro => document.GetMaxAllowedFileSizeForUploadMiB(forPro: true);
		public string Extension => document.Extension;
		public CultureInfo TargetLanguage => document.TargetLanguage;
		public string TargetFileName => document.TargetFileName;
		public DateTimeOffset Time => document.Time;
		public Month Month { get; }
		public string DisplayName => document.DisplayName;

		public DocumentStatus Status
		{
			get
			{
				return document.Status;
			}
			set
			{
				// Writes through to the wrapped document, so the document's own change
				// notification is what drives the recomputation in the constructor's subscription.
				document.Status = value;
			}
		}

		private DocumentTranslationProgressState progressState = DocumentTranslationProgressState.Done;

		public DocumentTranslationProgressState ProgressState
		{
			get => progressState;
			private set => SetAndRaisePropertyChanged(ref progressState, value);
		}

		private DocumentTranslationButtonState buttonState = DocumentTranslationButtonState.Open;

		public DocumentTranslationButtonState ButtonState
		{
			get => buttonState;
			private set => SetAndRaisePropertyChanged(ref buttonState, value);
		}

		private string errorMessage = string.Empty;

		public string ErrorMessage
		{
			get => errorMessage;
			private set => SetAndRaisePropertyChanged(ref errorMessage, value);
		}

		private int? detailedErrorCode;
		public int? DetailedErrorCode
		{
			get => detailedErrorCode;
			private set
			{
				// HasDetailedErrorCode is derived, so it is raised only when the code actually
				// changed.
				var propertyChanged = SetAndRaisePropertyChanged(ref detailedErrorCode, value);

				if (propertyChanged)
				{
					RaisePropertyChanged(nameof(HasDetailedErrorCode));
				}
			}
		}

		public bool HasDetailedErrorCode => DetailedErrorCode.HasValue;

		private bool isFileTooBigForUploadForFreeUserError;
		public bool IsFileTooBigForUploadForFreeUserError
		{
			get => isFileTooBigForUploadForFreeUserError;
			private set => SetAndRaisePropertyChanged(ref isFileTooBigForUploadForFreeUserError, value);
		}

		private bool isTooManyCharactersForFreeUserError;
		public bool IsTooManyCharactersForFreeUserError
		{
			get => isTooManyCharactersForFreeUserError;
			private set => SetAndRaisePropertyChanged(ref isTooManyCharactersForFreeUserError, value);
		}

		private bool isNormalError;
		public bool IsNormalError
		{
			get => isNormalError;
			private set => SetAndRaisePropertyChanged(ref isNormalError, value);
		}

		private bool isInvalidTermbaseError;
		public bool IsInvalidTermbaseError
		{
			get => isInvalidTermbaseError;
			private set => SetAndRaisePropertyChanged(ref isInvalidTermbaseError, value);
		}

		private string translationProgressText = string.Empty;

		public string TranslationProgressText
		{
			get => translationProgressText;
			private set => SetAndRaisePropertyChanged(ref translationProgressText, value);
		}

		private bool isSmallGlossaryPopupOpen;

		public bool IsSmallGlossaryPopupOpen
		{
			get => isSmallGlossaryPopupOpen;
			set => SetAndRaisePropertyChanged(ref isSmallGlossaryPopupOpen, value);
		}

		private GlossaryViewModel? selectedGlossary;

		public GlossaryViewModel? SelectedGlossary
		{
			get => selectedGlossary;
			set
			{
				var propertyChanged = SetAndRaisePropertyChanged(ref selectedGlossary, value);

				if (propertyChanged)
				{
					RaisePropertyChanged(nameof(IsGlossarySelected));
				}

				// Runs even when the selection is unchanged. The document takes the glossary's
				// TermbaseId, or null when cleared, and the dictionary id is always reset.
				document.TermbaseId = value?.TermbaseId;
				document.TermbaseDictionaryId = null;
			}
		}

		public bool IsGlossarySelected => SelectedGlossary is not null;

		private bool isLoggedIn;
		public bool IsLoggedIn { get => isLoggedIn; private set => SetAndRaisePropertyChanged(ref isLoggedIn, value); }

		public CultureInfo? DetectedSourceLanguage => document.DetectedSourceLanguage;

		public ICommand VisitDeepLProPageForSize { get; }
		public ICommand VisitDeepLProPageForCharacters { get; }
		private static readonly string proCtaCharacters = "document-translation-characters";

		public bool InformUserAboutTranslationProgress => dna2911.InformUserAboutDocTransProgress;

		/// <summary>
		/// With both delays the first text shows for 15 s, the second for another 15 s, and the
		/// third from then on.
		/// </summary>
		private static readonly TimeSpan secondTranslatingTextDelay = TimeSpan.FromSeconds(15);
		private static readonly TimeSpan thirdTranslatingTextDelay = TimeSpan.FromSeconds(15);

		public DocumentViewModel(Document document,
			IDocumentTranslationErrorMessageMapper errorMessageMapper,
			IDocumentTranslationProgressStateMapper progressStateMapper,
			IDocumentTranslationButtonStateMapper buttonStateMapper,
			IDisplayExternalSites displayExternalSites,
			IHaveMainScheduler haveMainScheduler,
			ILoginFacade loginFacade,
			ILogger logger,
			IDna2911 dna2911)
		{
			this.document = document;
			this.errorMessageMapper = errorMessageMapper;
			Month = new Month(this.document.Time);
			this.progressStateMapper = progressStateMapper;
			this.buttonStateMapper = buttonStateMapper;
			this.logger = logger;
			this.dna2911 = dna2911;

			VisitDeepLProPageForSize = new SimpleCommand(() => displayExternalSites.ShowProSite(proCtaSize));
			VisitDeepLProPageForCharacters = new SimpleCommand(() => displayExternalSites.ShowProSite(proCtaCharacters));

			// Either property change raises both view properties and recomputes everything using
			// the cached IsLoggedIn.
			this.document
				.ObserveProperty(nameof(this.document.Status), nameof(this.document.DetectedSourceLanguage))
				.Subscribe(_ =>
				{
					RaisePropertyChanged(nameof(Status));
					RaisePropertyChanged(nameof(DetectedSourceLanguage));
					UpdateStates(IsLoggedIn);
				})
				.DisposeLaterBy(compositeDisposable);

			loginFacade
				.ObserveUserChanges
				.ObserveOn(haveMainScheduler.MainScheduler)
				.Subscribe(change =>
				{
					// IsLoggedIn is updated before UpdateStates, so MaxAllowedFileSizeMiB already
					// reflects the new user when the flags are recomputed.
					UpdateLoggedIn(change.IsLoggedIn);
					UpdateStates(change.IsLoggedIn);
				})
				.DisposeLaterBy(compositeDisposable);

			// Sets the starting values from the current user directly rather than waiting for a
			// change notification.
			UpdateLoggedIn(loginFacade.CurrentUser.IsLoggedIn);
			UpdateStates(loginFacade.CurrentUser.IsLoggedIn);
		}

		private void UpdateStates(bool isUserLoggedIn)
		{
			// A detailed code is only parsed in the Error status. Any other status sets it to
			// null, which also clears HasDetailedErrorCode.
			DetailedErrorCode = document.Status.Status == Models.DocumentTranslation.Status.Error
				? TryParseDetailedErrorCodeNumber(document.Status.DocumentError?.DetailedErrorCode ?? string.Empty)
				: null;

			ProgressState = progressStateMapper.Map(document);
			if (InformUserAboutTranslationProgress && ProgressState == DocumentTranslationProgressState.Translating)
			{
				// Fire-and-forget: exceptions are routed to HandleException. Repeated calls while
				// translating return at once, because the method first sets the text without
				// awaiting and never clears it.
				StartTranslationTextChangesAsync().HandleException();
			}
			ButtonState = buttonStateMapper.Map(document);
			var error = errorMessageMapper.Map(document);
			// Example: the message "Translation failed" with code 456 becomes "Translation failed
			// (456)".
			ErrorMessage = HasDetailedErrorCode ? $"{error} ({DetailedErrorCode})" : error;

			// Set only when an anonymous user's file failed as too large yet is under the Pro
			// limit, which is converted to bytes here. If that limit were 30 MiB, a 20 MiB file
			// would qualify and a 40 MiB file would not.
			IsFileTooBigForUploadForFreeUserError =
				!isUserLoggedIn &&
				document.GetSizeBytes() < MaxAllowedFileSizeMiBForPro * 1024 * 1024 &&
				document.Status.Status == Models.DocumentTranslation.Status.Error &&
				document.Status.DocumentError?.Kind == DocumentErrorKind.FileTooLarge;

			IsTooManyCharactersForFreeUserError =
				!isUserLoggedIn &&
				document.Status.Status == Models.DocumentTranslation.Status.Error &&
				document.Status.DocumentError?.Kind == DocumentErrorKind.TranslationTooManyCharacters;

			// Both glossary error kinds set this flag, and it does not affect IsNormalError.
			IsInvalidTermbaseError = document.Status.Status == Models.DocumentTranslation.Status.Error &&
				document.Status.DocumentError?.Kind is
					DocumentErrorKind.InvalidGlossary or
					DocumentErrorKind.TranslationUnknownGlossary;

			// True whenever neither free-user upgrade case applies, including when there is no
			// error at all.
			IsNormalError = !IsFileTooBigForUploadForFreeUserError && !IsTooManyCharactersForFreeUserError;
		}

		/// <summary>
		/// Takes the text before the first underscore, so "456_foo" gives 456. Split always returns
		/// at least one element. An empty input or a non-numeric prefix makes int.Parse throw,
		/// which logs a warning and returns null.
		/// </summary>
		private int? TryParseDetailedErrorCodeNumber(string detailedErrorCodeString)
		{
			try
			{
				var splits = detailedErrorCodeString.Split('_');
				if (splits.Length > 0)
					return int.Parse(splits[0]);
			}
			catch (Exception exception)
			{
				logger.Warning("Could not extract detail error code from text '{Text}': {Exception}", detailedErrorCodeString, exception);
			}

			return null;
		}

		public void AddToScheduler(IDocumentScheduler scheduler)
		{
			scheduler.AddDocument(document);
		}

		public void RemoveFromScheduler(IDocumentScheduler scheduler)
		{
			scheduler.RemoveDocument(document);
		}

		public void CancelFromScheduler(IDocumentScheduler scheduler)
		{
			scheduler.CancelDocument(document);
		}

		/// <summary>
		/// Closes the small glossary popup on every reported user change, even if the login state
		/// is the same.
		/// </summary>
		private void UpdateLoggedIn(bool isUserLoggedIn)
		{
			IsLoggedIn = isUserLoggedIn;
			IsSmallGlossaryPopupOpen = false;
		}

		/// <summary>
		/// Shows the three translating texts in sequence. The text is never reset afterwards, so
		/// the sequence runs at most once for this view model.
		/// </summary>
		private async Task StartTranslationTextChangesAsync()
		{
			if (string.IsNullOrWhiteSpace(TranslationProgressText))
			{
				TranslationProgressText = Texts.doctrans_translating;
				await Task.Delay(secondTranslatingTextDelay);
				TranslationProgressText = Texts.doctrans_translating_long;
				await Task.Delay(thirdTranslatingTextDelay);
				TranslationProgressText = Texts.doctrans_translating_veryLong;
			}
		}

		public void Dispose()
		{
			compositeDisposable.Dispose();
		}
	}
}
