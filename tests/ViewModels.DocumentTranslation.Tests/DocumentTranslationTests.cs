using System.Globalization;
using DeepL.Models.Account;
using DeepL.Models.DocumentTranslation;
using DeepL.Models.DocumentTranslation.Formality;
using DeepL.Models.DocumentTranslation.Pdf;
using DeepL.Models.Glossary;
using DeepL.Models.Localization;
using DeepL.Models.OptionsHandling;
using DeepL.Models.Statistics.Domain;
using DeepL.NativeApps.Windows.Texts;
using DeepL.Stubs;
using DeepL.Utilities.FileSystem;
using DeepL.ViewModels.Dialogs.Display;
using DeepL.ViewModels.DocumentTranslation;
using DeepL.ViewModels.DocumentTranslation.Formality;
using DeepL.ViewModels.DocumentTranslation.Glossary;
using DeepL.ViewModels.DocumentTranslation.Pdf;
using DeepL.ViewModels.DocumentTranslation.Quota;
using DeepL.ViewModels.MainWindow;
using DeepL.ViewModels.Messages;
using Xunit;
using static DeepL.ViewModels.DocumentTranslation.DocumentTranslationButtonState;
using static DeepL.ViewModels.DocumentTranslation.DocumentTranslationProgressState;

namespace DeepL.Tests
{
    /// <summary>
    /// Each test builds the mapper or helper it checks by hand, except the quota-dialog test, which
    /// takes its factory from a Page.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Builds a German-target document. When kind is given, the status is a failure of that
        /// kind and the status argument is ignored, so failing rows must pass a kind. The target
        /// name stays "/docs/a de.docx" whatever path is given.
        /// </summary>
        private static Document Document(Status status, DocumentErrorKind? kind = null, string path = "/docs/a.docx")
        {
            return new Document(path, CultureInfo.GetCultureInfo("de"), DateTimeOffset.Now, null, "/docs/a de.docx", DocTransFormality.Default, null)
            {
                Status = kind is { } errorKind ? DocumentStatuses.Failed("", "", errorKind, null) : new DocumentStatus(status)
            };
        }

        /// <summary>
        /// A queued upload can be cancelled and a done one opened. A too-large file can only be
        /// removed, a failed language detection only acknowledged, and a network error retried.
        /// </summary>
        [Theory]
        [InlineData(Status.UploadQueued, null, Cancel)]
        [InlineData(Status.Done, null, Open)]
        [InlineData(Status.Failed, DocumentErrorKind.FileTooLarge, Remove)]
        [InlineData(Status.Failed, DocumentErrorKind.LanguageDetectionFailed, Ok)]
        [InlineData(Status.Failed, DocumentErrorKind.NetworkError, Retry)]
        [InlineData(Status.Deleted, null, Remove)]
        public void ButtonStateFollowsStatusAndError(Status status, DocumentErrorKind? kind, DocumentTranslationButtonState expected)
        {
            Assert.Equal(expected, new DocumentTranslationButtonStateMapper().Map(Document(status, kind)));
        }

        /// <summary>
        /// Init counts as Pending and Queued already as Translating; Disabled has no state of its
        /// own and shows as Failed.
        /// </summary>
        [Theory]
        [InlineData(Status.Init, Pending)]
        [InlineData(Status.Queued, Translating)]
        [InlineData(Status.Done, Done)]
        [InlineData(Status.Failed, Failed)]
        [InlineData(Status.Cancelled, Cancelled)]
        [InlineData(Status.Disabled, Failed)]
        public void ProgressStateFollowsStatus(Status status, DocumentTranslationProgressState expected)
        {
            Assert.Equal(expected, new DocumentTranslationProgressStateMapper().Map(Document(status)));
        }

        [Fact]
        public void ErrorMessageNamesTheErrorAndTheUsersLimits()
        {
            var login = new LoginFacadeStandIn();
            var mapper = new DocumentTranslationErrorMessageMapper(new Cultures(), login);

            // A document that did not fail gives the empty string.
            Assert.Equal("", mapper.Map(Document(Status.Done)));
            // The extension ".odt" is taken from the document's path and filled into the format
            // text.
            Assert.Equal(string.Format(Texts.doctrans_error_extension_not_supported, ".odt"),
                mapper.Map(Document(Status.Failed, DocumentErrorKind.RejectedExtension, "/docs/a.odt")));
            // A quota error gets only the generic translation error text.
            Assert.Equal(Texts.doctrans_translation_error, mapper.Map(Document(Status.Failed, DocumentErrorKind.QuotaExceeded)));
            Assert.Equal(Texts.documents_error_translation_tooManyCharacters_free, mapper.Map(Document(Status.Failed, DocumentErrorKind.TranslationTooManyCharacters)));
            login.SignIn(TeamStatus.Single, AccountProduct.Pro);
            Assert.Equal(Texts.documents_error_translation_tooManyCharacters_pro, mapper.Map(Document(Status.Failed, DocumentErrorKind.TranslationTooManyCharacters)));
        }

        /// <summary>
        /// The name is built from the source name, a space, the culture name and the extension,
        /// placed in the given folder; the source's folder "/x" does not appear. Each call looks at
        /// the disk, so the results go "a de.docx", then "a de (1).docx", then "a de (2).docx".
        /// </summary>
        [Fact]
        public void UnusedFileNameCountsUpWhileTheNameIsTaken()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            string UnusedFileName() => DocumentTranslationHelper.DetermineUnusedFileName(new LocalFileSystem(), folder, "/x/a.docx", CultureInfo.GetCultureInfo("de"));

            Assert.Equal(Path.Combine(folder, "a de.docx"), UnusedFileName());
            // Creating the file just returned takes that name, so the next call has to count up.
            File.WriteAllText(UnusedFileName(), "");
            Assert.Equal(Path.Combine(folder, "a de (1).docx"), UnusedFileName());
            File.WriteAllText(UnusedFileName(), "");
            Assert.Equal(Path.Combine(folder, "a de (2).docx"), UnusedFileName());
        }

        [Fact]
        public void LanguagePairIsFilteredByItsDirections()
        {
            // For a de-to-en pair, IsFiltered is true for an empty source and for the source "DE"
            // in upper case. The reverse direction en to de gives true only once IsBidirectional
            // is set.
            var pair = new GlossaryLanguagePairViewModel(new TermDictionaryInfo(CultureInfo.GetCultureInfo("de"), CultureInfo.GetCultureInfo("en")));

            Assert.True(pair.IsFiltered("", "en"));
            Assert.True(pair.IsFiltered("DE", "en"));
            Assert.False(pair.IsFiltered("en", "de"));
            pair.IsBidirectional = true;
            Assert.True(pair.IsFiltered("en", "de"));
        }

        [Fact]
        public void QuotaReachedDialogSpeaksToEachTeamStatus()
        {
            // The factory is called anew for each property read, so every tuple element comes from
            // a fresh view model built for the user of that moment.
            using var page = new Page();
            var dialog = page.Get<Func<long, DocumentQuotaReachedViewModel>>();
            // Signed out, 2 is the remaining count, shown as "at most 2 documents", and no upgrade
            // button appears.
            Assert.Equal(("Too many documents at once", "Please select at most 2 documents.", false), (dialog(2).Title, dialog(2).Description, dialog(2).ShowUpgradeButton));

            page.Login.SignIn(TeamStatus.Member, AccountProduct.Pro);
            // A team member gets the title with the count left and the need-more text. An admin
            // gets the select-fewer text with 2 and the upgrade button, and a ProUltimate single
            // user gets no upgrade button.
            Assert.Equal(("Only 2 document translations left", Texts.doctrans_error_needMoreTranslations, false), (dialog(2).Title, dialog(2).Description, dialog(2).ShowUpgradeButton));
            page.Login.SignIn(TeamStatus.Admin, AccountProduct.Pro);
            Assert.Equal((string.Format(Texts.doctrans_error_selectFewerDocuments, 2), true), (dialog(2).Description, dialog(2).ShowUpgradeButton));
            page.Login.SignIn(TeamStatus.Single, AccountProduct.ProUltimate);
            Assert.False(dialog(2).ShowUpgradeButton);
        }
    }

    // One test a job, through the container.
    public class JobTests
    {
        [Fact]
        public void AddDocuments()
        {
            using var page = new Page();
            var pendingFiles = page.Get<IPendingFilesViewModel>();
            var docx = page.File("a.docx");
            var txt = page.File("b.txt");

            // ChosenFiles is what the file dialog returns. The png is left out of the pending
            // files, while the txt dropped afterwards is appended, so the order follows addition.
            page.Dialogs.ChosenFiles = new[] { docx, page.File("c.png") };
            pendingFiles.ChooseFileCommand.Execute(null);
            page.Drop(txt);

            Assert.Equal(new[] { docx, txt }, pendingFiles.PendingFiles.Select(file => file.FullFilename));
            // The text lists the accepted extensions and the 10 MB limit while the user is signed
            // out.
            Assert.Equal("Drop documents here (up to 10 MB): .docx, .pptx, .pdf, .txt, .html", pendingFiles.DocumentTranslationInfo);
            // RemovePendingFileCommand takes the pending file itself as its parameter.
            pendingFiles.RemovePendingFileCommand.Execute(pendingFiles.PendingFiles[0]);
            Assert.Equal(txt, pendingFiles.PendingFiles.Single().FullFilename);
            // A sign-out following a sign-in empties the pending files.
            page.SignIn();
            page.Login.SignOut();
            Assert.Empty(pendingFiles.PendingFiles);
        }

        [Fact]
        public void Translate()
        {
            using var page = new Page();
            page.SignIn();
            // Single() below requires exactly this one termbase to be offered as a glossary.
            page.Service.Termbases.Add(new Termbase("t", "Terms", new TermDictionaryInfo[0]));
            var language = page.Get<ISelectedTargetLanguageViewModel>();
            language.SelectedLanguage = language.PossibleLanguages.Single(culture => culture.Name == "de");
            page.Get<IFormalitiesViewModel>().SelectedFormality = DocTransFormalityViewModel.Formal;
            // statistics collects the DocumentTranslationStatistic entries recorded from here on,
            // and is checked for a Translate entry with a selected glossary.
            var statistics = page.Record<DocumentTranslationStatistic>();

            page.Drop(page.File("a.docx"));
            var glossaries = page.Get<IGlossariesViewModel>();
            glossaries.SelectedGlossary = glossaries.PossibleGlossaries.Single();
            page.Documents.TranslateCommand.Execute(null);

            // Language, formality and glossary chosen before TranslateCommand all land on the one
            // document sent to the service. The target is "a de.docx" in Page.Folder, the
            // formality is Formal and the termbase id is "t". The pending list is then empty.
            var document = page.Service.Documents.Single();
            Assert.Equal(Path.Combine(page.Folder, "a de.docx"), document.TargetFileName);
            Assert.Equal(DocTransFormality.Formal, document.Formality);
            Assert.Equal("t", document.TermbaseId);
            Assert.Empty(page.PendingFiles);
            Assert.Contains(statistics, statistic => statistic.Kind == DocumentTranslationStatisticKind.Translate
                && statistic.Data.GlossaryChoice == DocumentTranslationGlossaryChoice.Selected);
        }

        [Fact]
        public void FollowEachTranslatedDocument()
        {
            using var page = new Page();
            page.Translate("a.docx");
            var document = page.Documents.Documents.Single();
            Assert.Equal((Pending, Cancel), (document.ProgressState, document.ButtonState));
            page.Service.FinishQueuedDocuments();
            Assert.Equal((Done, Open), (document.ProgressState, document.ButtonState));

            // Opening a document whose target file was deleted turns it into a FileReadingFailed
            // failure.
            File.Delete(document.TargetFileName);
            page.Documents.OpenDocumentCommand.Execute(document);
            Assert.Equal(DocumentErrorKind.FileReadingFailed, document.Status.DocumentError.Kind);
            // The error code "123_upload" appears as "(123)" at the end of the message, after the
            // 30 MB limit.
            document.Status = DocumentStatuses.Failed("", "", DocumentErrorKind.FileTooLarge, "123_upload");
            Assert.EndsWith("30 MB can be translated. (123)", document.ErrorMessage);
            Assert.True(document.IsFileTooBigForUploadForFreeUserError);
            document.Status = DocumentStatuses.Failed("", "", DocumentErrorKind.TranslationTooManyCharacters, null);
            Assert.True(document.IsTooManyCharactersForFreeUserError);
            document.Status = DocumentStatuses.Failed("", "", DocumentErrorKind.InvalidGlossary, null);
            Assert.True(document.IsInvalidTermbaseError);

            // The document is read again from the list after Retry before its state is checked.
            page.Documents.RetryDocumentCommand.Execute(document);
            document = page.Documents.Documents.Single();
            Assert.Equal(Pending, document.ProgressState);
            page.Documents.CancelDocumentTranslationCommand.Execute(document);
            Assert.Equal(Cancelled, document.ProgressState);
            page.Documents.RemoveDocumentCommand.Execute(document);
            Assert.Empty(page.Documents.Documents);

            // For an unsupported language, Retry takes the document out of the list and puts its
            // source back among the pending files.
            page.Translate("b.docx");
            page.Service.Documents.Single().Status = DocumentStatuses.Failed("", "", DocumentErrorKind.TranslationLanguageNotSupported, null);
            page.Documents.RetryDocumentCommand.Execute(page.Documents.Documents.Single());
            Assert.Empty(page.Documents.Documents);
            Assert.Equal(Path.Combine(page.Folder, "b.docx"), page.PendingFiles.Single().FullFilename);
        }

        [Fact]
        public void TheListIsSavedAndLoadedAtTheNextStart()
        {
            string folder;
            // Disposing the first Page ends the first start. A Page given the same folder plays
            // the next start.
            using (var page = new Page())
            {
                folder = page.Folder;
                page.Translate("a.docx");
                page.Service.FinishQueuedDocuments();
            }

            // A preferences file holding only "{" is written in between; the document list must
            // still load despite it.
            File.WriteAllText(Path.Combine(folder, "data", "preferences.json"), "{");
            using var nextStart = new Page(folder);
            var document = nextStart.Documents.Documents.Single();
            // No target language was chosen, so the target name carries en-GB, and the state is
            // still Done.
            Assert.Equal(Path.Combine(folder, "a en-GB.docx"), document.TargetFileName);
            Assert.Equal(Done, document.ProgressState);
        }

        [Fact]
        public void Glossaries()
        {
            using var page = new Page();
            var glossaries = page.Get<IGlossariesViewModel>();
            var window = page.Get<IMainWindowStateViewModel>();
            var germanToEnglish = new[] { new TermDictionaryInfo(CultureInfo.GetCultureInfo("de"), CultureInfo.GetCultureInfo("en")) };
            page.Service.Termbases.AddRange(new[] { new Termbase("b", "B", germanToEnglish), new Termbase("a", "A", new TermDictionaryInfo[0]) });
            // With the Document tab selected but nobody signed in, no glossaries are offered.
            window.SelectedTab = MainWindowTab.Document;
            Assert.False(glossaries.HasGlossaries);

            page.SignIn();
            // Signed in with the service unreachable, making the window visible and active gives a
            // loading error.
            page.Service.IsUnreachable = true;
            window.IsVisible = true;
            window.IsActive = true;
            Assert.True(glossaries.IsGlossaryLoadingError);
            page.Service.IsUnreachable = false;
            // Turning IsActive off and on again loads the glossaries, sorted by title, so A comes
            // before B.
            window.IsActive = false;
            window.IsActive = true;
            Assert.Equal(new[] { "A", "B" }, glossaries.PossibleGlossaries.Select(glossary => glossary.Title));
            // Clearing the termbases and switching tabs still leaves both glossaries loaded, so a
            // tab switch did not reload them.
            page.Service.Termbases.Clear();
            window.SelectedTab = MainWindowTab.Text;
            window.SelectedTab = MainWindowTab.Document;
            Assert.Equal(2, glossaries.PossibleGlossaries.Count);

            // Index 1 is B after sorting, whose de-to-en pair matches "de" to "en".
            Assert.True(glossaries.PossibleGlossaries[1].LanguagePairs.Single().IsFiltered("de", "en"));
            glossaries.OpenGlossaryPopupMenuCommand.Execute(null);
            Assert.True(glossaries.IsGlossaryPopupOpen);
            // Choosing a glossary stores its id "b" as DocTransLastGlossary. A sign-out empties
            // the list and clears the selection.
            glossaries.SelectedGlossary = glossaries.PossibleGlossaries[1];
            Assert.Equal("b", page.Get<IUserPreferencesHandling>().DocTransLastGlossary);
            page.Login.SignOut();
            Assert.Empty(glossaries.PossibleGlossaries);
            Assert.Null(glossaries.SelectedGlossary);
        }

        [Fact]
        public void TargetLanguage()
        {
            var previousCulture = CultureInfo.CurrentUICulture;
            // CurrentUICulture is changed for this thread only for this test and restored in the
            // finally block.
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("de-AT");
            try
            {
                using var page = new Page();
                var language = page.Get<ISelectedTargetLanguageViewModel>();
                // Under de-AT, the default target is "de" and names are shown in German, with
                // Bulgarisch first.
                Assert.Equal("de", language.SelectedLanguage.Name);
                Assert.Equal("Bulgarisch", language.PossibleLanguages.First().DisplayName);
                // A stored "pt" comes back at the next start as pt-PT. Choosing "fr" there stores
                // "fr".
                page.Get<IUserPreferencesHandling>().DocTransLastTargetLanguage = "pt";

                using var nextStart = new Page(page.Folder);
                language = nextStart.Get<ISelectedTargetLanguageViewModel>();
                Assert.Equal("pt-PT", language.SelectedLanguage.Name);
                language.SelectedLanguage = language.PossibleLanguages.Single(culture => culture.Name == "fr");
                Assert.Equal("fr", nextStart.Get<IUserPreferencesHandling>().DocTransLastTargetLanguage);
            }
            finally
            {
                CultureInfo.CurrentUICulture = previousCulture;
            }
        }

        [Fact]
        public void Quotas()
        {
            using var page = new Page();
            var quota = page.Get<IDocumentTranslateQuotaViewModel>();
            (page.Service.DocumentQuotaLimit, page.Service.TeamDocumentQuotaLimit, page.Service.TeamStatus) = (2, 20, TeamStatus.Team);
            page.Login.SignIn(TeamStatus.Team, AccountProduct.Pro);
            // The limits are set on the service before the sign-in. WaitFor holds until the view
            // model shows the quotas: 0 used of 2, so 2 remain, with a team limit of 20.
            Page.WaitFor(() => quota.ShowQuotas && quota.TeamDocumentQuotaLimit > 0);
            Assert.Equal((0, 2, 2, 20), (quota.DocumentQuotaUsed, quota.DocumentQuotaLimit, quota.RemainingDocumentQuota, quota.TeamDocumentQuotaLimit));
            Assert.True(quota.IsTeamMaster);
            Assert.StartsWith("Current billing period: ", quota.BillingPeriodRangeText);

            page.Translate("a.docx", "b.docx");
            page.Service.FinishQueuedDocuments();
            Page.WaitFor(() => quota.IsDocumentQuotaReached && quota.TeamDocumentQuotaUsed > 0);
            Assert.Equal((2, 0, 2), (quota.DocumentQuotaUsed, quota.RemainingDocumentQuota, quota.TeamDocumentQuotaUsed));

            // With the service unreachable, the sign-in again leads to no document quota being
            // shown.
            page.Service.IsUnreachable = true;
            page.Login.SignIn(TeamStatus.Team, AccountProduct.Pro);
            Page.WaitFor(() => !quota.HasDocumentQuota);
        }

        [Fact]
        public void DialogsAndLinks()
        {
            using var page = new Page();
            // An 11 MiB docx is over the signed-out 10 MB limit. It gives the generic too-large
            // dialog, whose pro limit is 30.
            page.Drop(page.File("big.docx", 11 * 1024 * 1024));
            Assert.Equal(30, page.Dialogs.FileTooLargeView.MaxAllowedFileSizeMiBForProGeneric);

            // With a limit of 1, dropping two files shows the quota-reached dialog with 1 left and
            // adds neither file.
            page.Service.DocumentQuotaLimit = 1;
            page.SignIn();
            Page.WaitFor(() => page.Get<IDocumentTranslateQuotaViewModel>().HasDocumentQuota);
            page.Drop(page.File("a.docx"), page.File("b.docx"));
            Assert.Empty(page.PendingFiles);
            page.Dialogs.DocumentQuotaReachedView.ShowUpgradeCommand.Execute(null);
            page.Documents.TryDeepLProCommand.Execute(null);
            page.Documents.UpgradeDeepLProSubscriptionCommand.Execute(null);
            // Each link leaves its call-to-action tag in Asked, in the order the commands ran.
            Assert.Equal(new[] { "FileTooLargeGeneric", "DocumentQuotaReached 1", "ProSite doctrans-upgrade", "ProSite document-translation", "ProSite document-translation-upgrade" },
                page.Dialogs.Asked);
        }

        [Fact]
        public async Task PdfStrategyAndConsent()
        {
            using var page = new Page();
            var preferences = page.Get<IUserPreferencesHandling>();
            // The first PDF asks for the strategy without saving it, so the preference stays Ask.
            // The second saves DocumentTranslateOnly, so the third is not asked: 2 dialogs for 3
            // pending files.
            page.Dialogs.PdfTranslateStrategyAnswer = PdfTranslateStrategyChoiceResponse.DocumentTranslate;
            page.Drop(page.File("a.pdf"));
            Assert.Equal(PdfTranslateStrategy.Ask, preferences.PdfTranslateStrategy);
            page.Dialogs.SavePdfTranslateStrategy = true;
            page.Drop(page.File("b.pdf"));
            page.Drop(page.File("c.pdf"));
            Assert.Equal(PdfTranslateStrategy.DocumentTranslateOnly, preferences.PdfTranslateStrategy);
            Assert.Equal(3, page.PendingFiles.Count);
            Assert.Equal(2, page.Dialogs.Asked.Count);

            // Saving the account consent sets the service's status to Enabled. After that, asking
            // for confirmation gives AlreadyConfirmed.
            var consent = page.Get<PdfDocumentTranslateViewModel>();
            page.SignIn();
            await consent.SavePdfFeatureAccountConsentAsync(CancellationToken.None);
            Assert.Equal(PdfFeatureStatus.Enabled, page.Service.PdfFeatureStatus);
            Assert.Equal(AskForConfirmationResult.AlreadyConfirmed, await consent.AskUserForDataPrivacyConfirm());
        }
    }

    public class BranchTests
    {
        /// <summary>
        /// 11 MiB is above the 10 MB shown in the drop text and below the 30 MB pro limit.
        /// </summary>
        private const long elevenMiB = 11 * 1024 * 1024;

        [Fact]
        public void TooLargeFilesAndPdfStrategy()
        {
            using var page = new Page();
            var ocr = page.Record<OcrPdfFile>();
            var small = page.File("small.docx");
            var pdf = page.File("big.pdf", elevenMiB);
            page.Dialogs.FileTooLargeAnswer = FileTooLargeAnswer.LearnMore;

            // With LearnMore, the big docx is rejected and the pro site opens with a size-dialog
            // tag, while the small file of the same drop is kept.
            page.Drop(small, page.File("big.docx", elevenMiB));
            page.Drop(pdf);
            // With ExtractText, the big PDF is sent to OCR instead of the pending list, after the
            // too-large dialog asks again.
            page.Dialogs.FileTooLargeAnswer = FileTooLargeAnswer.ExtractText;
            page.Drop(pdf);
            Assert.Equal(new[] { small }, page.PendingFiles.Select(file => file.FullFilename));
            Assert.Equal(pdf, ocr.Single().Filepath);
            var smallPdf = page.File("small.pdf");
            // The Ocr answer sends the small PDF to OCR. The Cancel answer adds nothing, so OCR
            // holds just the big PDF and the small PDF.
            page.Dialogs.PdfTranslateStrategyAnswer = PdfTranslateStrategyChoiceResponse.Ocr;
            page.Drop(smallPdf);
            page.Dialogs.PdfTranslateStrategyAnswer = PdfTranslateStrategyChoiceResponse.Cancel;
            page.Drop(smallPdf);
            Assert.Equal(new[] { pdf, smallPdf }, ocr.Select(file => file.Filepath));

            page.SignIn();
            // Once signed in, a 31 MiB file goes into the pending list, and Asked gains no entry
            // for it.
            var tooLargeForPro = page.File("huge.docx", 31 * 1024 * 1024);
            page.Drop(tooLargeForPro);
            Assert.Equal(new[] { small, tooLargeForPro }, page.PendingFiles.Select(file => file.FullFilename));
            Assert.Equal(new[] { "FileTooLargeGeneric", "ProSite document-translation-size-dialog", "FileTooLargePdf False",
                "ProSite document-translation-size-dialog-pdf", "FileTooLargePdf False", "PdfTranslateStrategyChoice", "PdfTranslateStrategyChoice" },
                page.Dialogs.Asked);
        }

        [Fact]
        public void TargetFolderStrategies()
        {
            using var page = new Page();
            var preferences = page.Get<IUserPreferencesHandling>();
            var chosen = Directory.CreateDirectory(Path.Combine(page.Folder, "chosen")).FullName;
            var missing = Path.Combine(page.Folder, "missing");
            page.Get<IFormalitiesViewModel>().SelectedFormality = DocTransFormalityViewModel.Formal;
            // With AskEverytime and no folder chosen, the first Translate sends nothing. Once
            // ChosenFolder is set, the target is "a en-GB.docx" in that folder.
            preferences.DocTransSaveFolderStrategy = DocTransSaveFolderStrategy.AskEverytime;
            page.Translate("a.docx");
            Assert.Empty(page.Service.Documents);
            page.Dialogs.ChosenFolder = chosen;
            page.Documents.TranslateCommand.Execute(null);
            Assert.Equal(Path.Combine(chosen, "a en-GB.docx"), page.Service.Documents.Single().TargetFileName);
            Assert.Equal(DocTransFormality.Default, page.Service.Documents.Single().Formality);

            (preferences.DocTransSaveFolderStrategy, preferences.DocTransSaveFolder) = (DocTransSaveFolderStrategy.AskOnlyNecessary, missing);
            page.Translate("a.docx");
            Assert.Equal(chosen, preferences.DocTransSaveFolder);
            page.Translate("a.docx");
            Assert.Equal(3, page.Service.Documents.Count(document => Path.GetDirectoryName(document.TargetFileName) == chosen));
            // The first two asks come from AskEverytime, with no initial folder.
            Assert.Equal(new[] { "WritableFolder Yes ", "WritableFolder Yes ", $"WritableFolder No {missing}" }, page.Dialogs.Asked);
        }

        [Fact]
        public async Task ConsentForEachFeatureStatusAndTeamRole()
        {
            using var page = new Page();
            var consent = page.Get<PdfDocumentTranslateViewModel>();
            // Sets the service's feature status before signing in, so each call sees both.
            async Task<AskForConfirmationResult> Ask(PdfFeatureStatus status, TeamStatus teamStatus)
            {
                page.Service.PdfFeatureStatus = status;
                page.Login.SignIn(teamStatus, AccountProduct.Pro);
                return await consent.AskUserForDataPrivacyConfirm();
            }

            // The first three entries of Asked come from this call and the next. ConfirmSaved
            // followed by a cancelled save confirmation still gives ConfirmAlways.
            Assert.Equal(AskForConfirmationResult.NotAccepted, await consent.AskUserForDataPrivacyConfirm());
            (page.Dialogs.PdfNoticeAnswer, page.Dialogs.PdfSaveConfirmationAnswer) = (PdfNoticeResponse.ConfirmSaved, PdfSaveConfirmationResponse.Cancel);
            page.Dialogs.PdfTeamAdminRestrictionAnswer = PdfTeamAdminRestrictionResponse.VisitTranslationSettings;
            page.Dialogs.PdfWrittenAuthorizationRequiredAnswer = PdfWrittenAuthorizationRequiredResponse.VisitSalesPage;
            Assert.Equal(AskForConfirmationResult.ConfirmAlways, await Ask(PdfFeatureStatus.MissingAccountApproval, TeamStatus.Single));
            // An admin without team approval gets the admin restriction notice, then the
            // translation settings. A member gets the team restriction notice.
            await Ask(PdfFeatureStatus.MissingTeamApproval, TeamStatus.Admin);
            await Ask(PdfFeatureStatus.MissingTeamApproval, TeamStatus.Member);
            // With the service's TeamStatus set to Member, a disabled feature for a user with no
            // team also gives the team restriction notice. For a single user it gives the
            // written-authorization notice and the sales site, and NotAccepted.
            page.Service.TeamStatus = TeamStatus.Member;
            await Ask(PdfFeatureStatus.Disabled, TeamStatus.None);
            Assert.Equal(AskForConfirmationResult.NotAccepted, await Ask(PdfFeatureStatus.Disabled, TeamStatus.Single));
            Assert.Equal(new[] { "PdfDataPrivacyNotice", "PdfDataPrivacyNotice", "PdfSaveConfirmation", "PdfTeamAdminRestrictionNotice", "TranslationSettings",
                "PdfTeamRestrictionNotice", "PdfTeamRestrictionNotice", "PdfWrittenAuthorizationRequiredNotice", "SalesSite" }, page.Dialogs.Asked);
        }
    }
}
