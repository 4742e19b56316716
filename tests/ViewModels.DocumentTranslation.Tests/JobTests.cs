using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeepL.Models.Account;
using DeepL.Models.DocumentTranslation;
using DeepL.Models.DocumentTranslation.Formality;
using DeepL.Models.DocumentTranslation.Pdf;
using DeepL.Models.Glossary;
using DeepL.Models.OptionsHandling;
using DeepL.Models.Statistics.Domain;
using DeepL.ViewModels.Dialogs.Display;
using DeepL.ViewModels.DocumentTranslation;
using DeepL.ViewModels.DocumentTranslation.Formality;
using DeepL.ViewModels.DocumentTranslation.Glossary;
using DeepL.ViewModels.DocumentTranslation.Pdf;
using DeepL.ViewModels.DocumentTranslation.Quota;
using DeepL.ViewModels.MainWindow;
using Xunit;

namespace DeepL.Tests
{
    // One test a job of the page, each through the container as the desktop app builds it.
    public class JobTests
    {
        [Fact]
        public void AddDocuments()
        {
            using var page = new Page();
            var pendingFiles = page.Get<IPendingFilesViewModel>();
            var docx = page.File("a.docx");
            var txt = page.File("b.txt");

            page.Dialogs.ChosenFiles = new[] { docx, page.File("c.png") };
            pendingFiles.ChooseFileCommand.Execute(null);
            page.Drop(txt);

            Assert.Equal(new[] { docx, txt }, pendingFiles.PendingFiles.Select(file => file.FullFilename));
            Assert.Equal("Drop documents here (up to 10 MB): .docx, .pptx, .pdf, .txt, .html", pendingFiles.DocumentTranslationInfo);
            pendingFiles.RemovePendingFileCommand.Execute(pendingFiles.PendingFiles[0]);
            Assert.Equal(new[] { txt }, pendingFiles.PendingFiles.Select(file => file.FullFilename));
            page.Login.SignIn(TeamStatus.Single, AccountProduct.Pro);
            Assert.Contains(".xlsx", pendingFiles.DocumentTranslationInfo);
            page.Login.SignOut();
            Assert.Empty(pendingFiles.PendingFiles);
        }

        [Fact]
        public void Translate()
        {
            using var page = new Page();
            page.Login.SignIn(TeamStatus.Single, AccountProduct.Pro);
            page.Service.Termbases.Add(new Termbase("t", "Terms", new TermDictionaryInfo[0]));
            var language = page.Get<ISelectedTargetLanguageViewModel>();
            language.SelectedLanguage = language.PossibleLanguages.Single(culture => culture.Name == "de");
            page.Get<IFormalitiesViewModel>().SelectedFormality = DocTransFormalityViewModel.Formal;
            var statistics = page.Record<DocumentTranslationStatistic>();
            var source = page.File("a.docx");
            page.File("a de.docx");

            page.Drop(source);
            var glossaries = page.Get<IGlossariesViewModel>();
            glossaries.SelectedGlossary = glossaries.PossibleGlossaries.Single();
            page.Documents.TranslateCommand.Execute(null);

            var document = page.Service.Documents.Single();
            Assert.Equal(Path.Combine(page.Folder, "a de (1).docx"), document.TargetFileName);
            Assert.Equal("de", document.TargetLanguage.Name);
            Assert.Equal(DocTransFormality.Formal, document.Formality);
            Assert.Equal("t", document.TermbaseId);
            Assert.Empty(page.Get<IPendingFilesViewModel>().PendingFiles);
            Assert.Contains(statistics, statistic => statistic.Kind == DocumentTranslationStatisticKind.Translate
                && statistic.Data.GlossaryChoice == DocumentTranslationGlossaryChoice.Selected);
        }

        [Fact]
        public void FollowEachTranslatedDocument()
        {
            using var page = new Page();
            page.Drop(page.File("a.docx"));
            page.Documents.TranslateCommand.Execute(null);
            var document = page.Documents.Documents.Single();
            Assert.Equal((DocumentTranslationProgressState.Pending, DocumentTranslationButtonState.Cancel), (document.ProgressState, document.ButtonState));

            page.Service.FinishQueuedDocuments();
            Assert.Equal((DocumentTranslationProgressState.Done, DocumentTranslationButtonState.Open), (document.ProgressState, document.ButtonState));
            Assert.True(File.Exists(document.TargetFileName));

            document.Status = DocumentStatuses.Failed("", "", DocumentErrorKind.FileTooLarge, "123_upload");
            Assert.Equal("The document is too large. Documents of up to 30 MB can be translated. (123)", document.ErrorMessage);
            Assert.True(document.IsFileTooBigForUploadForFreeUserError);
            document.Status = DocumentStatuses.Failed("", "", DocumentErrorKind.TranslationTooManyCharacters, null);
            Assert.True(document.IsTooManyCharactersForFreeUserError);
            Assert.False(document.HasDetailedErrorCode);
            document.Status = DocumentStatuses.Failed("", "", DocumentErrorKind.InvalidGlossary, null);
            Assert.True(document.IsInvalidTermbaseError);
            Assert.Equal(DocumentTranslationButtonState.Retry, document.ButtonState);

            page.Documents.RetryDocumentCommand.Execute(document);
            document = page.Documents.Documents.Single();
            Assert.Equal(DocumentTranslationProgressState.Pending, document.ProgressState);
            page.Documents.CancelDocumentTranslationCommand.Execute(document);
            Assert.Equal(DocumentTranslationProgressState.Cancelled, document.ProgressState);
            page.Documents.RemoveDocumentCommand.Execute(document);
            Assert.Empty(page.Documents.Documents);
        }

        [Fact]
        public void TheListIsSavedAndLoadedAtTheNextStart()
        {
            string folder;
            using (var page = new Page())
            {
                folder = page.Folder;
                page.Drop(page.File("a.docx"));
                page.Documents.TranslateCommand.Execute(null);
                page.Service.FinishQueuedDocuments();
            }

            using var nextStart = new Page(folder);
            var document = nextStart.Documents.Documents.Single();
            Assert.Equal(Path.Combine(folder, "a en-GB.docx"), document.TargetFileName);
            Assert.Equal(DocumentTranslationProgressState.Done, document.ProgressState);
        }

        [Fact]
        public void Glossaries()
        {
            using var page = new Page();
            var glossaries = page.Get<IGlossariesViewModel>();
            var window = page.Get<IMainWindowStateViewModel>();
            var germanToEnglish = new TermDictionaryInfo(CultureInfo.GetCultureInfo("de"), CultureInfo.GetCultureInfo("en"));
            page.Service.Termbases.AddRange(new[] { new Termbase("b", "B", new[] { germanToEnglish }), new Termbase("a", "A", new TermDictionaryInfo[0]) });
            window.SelectedTab = MainWindowTab.Document;
            Assert.False(glossaries.HasGlossaries);

            page.Login.SignIn(TeamStatus.Single, AccountProduct.Pro);
            window.SelectedTab = MainWindowTab.Text;
            window.SelectedTab = MainWindowTab.Document;
            Assert.Equal(new[] { "A", "B" }, glossaries.PossibleGlossaries.Select(glossary => glossary.Title));
            Assert.True(glossaries.PossibleGlossaries[1].LanguagePairs.Single().IsFiltered("de", "en"));
            glossaries.OpenGlossaryPopupMenuCommand.Execute(null);
            Assert.True(glossaries.IsGlossaryPopupOpen);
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
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("de-AT");
            try
            {
                using var page = new Page();
                var language = page.Get<ISelectedTargetLanguageViewModel>();
                Assert.Equal("de", language.SelectedLanguage.Name);
                Assert.Equal("Bulgarisch", language.PossibleLanguages.First().DisplayName);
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
            Page.WaitFor(() => quota.ShowQuotas);
            Assert.Equal((0, 2, 2, 20), (quota.DocumentQuotaUsed, quota.DocumentQuotaLimit, quota.RemainingDocumentQuota, quota.TeamDocumentQuotaLimit));
            Assert.True(quota.IsTeamMaster);
            Assert.StartsWith("Current billing period: ", quota.BillingPeriodRangeText);

            page.Drop(page.File("a.docx"), page.File("b.docx"));
            page.Documents.TranslateCommand.Execute(null);
            page.Service.FinishQueuedDocuments();
            Page.WaitFor(() => quota.IsDocumentQuotaReached);
            Assert.Equal((2, 0, 2), (quota.DocumentQuotaUsed, quota.RemainingDocumentQuota, quota.TeamDocumentQuotaUsed));

            page.Service.IsUnreachable = true;
            page.Login.SignIn(TeamStatus.Team, AccountProduct.Pro);
            Page.WaitFor(() => !quota.HasDocumentQuota);
        }

        [Fact]
        public void DialogsAndLinks()
        {
            using var page = new Page();
            page.Drop(page.File("big.docx", 11 * 1024 * 1024));
            var fileTooLarge = page.Dialogs.FileTooLargeView;
            Assert.Equal((30, 5, 1, 10, 30), (fileTooLarge.MaxAllowedFileSizeMiBForProGeneric, fileTooLarge.MaxAllowedFileSizeMiBForProHtml,
                fileTooLarge.MaxAllowedFileSizeMiBForProTxt, fileTooLarge.MaxAllowedFileSizeMiBForFreePdf, fileTooLarge.MaxAllowedFileSizeMiBForProPdf));

            page.Service.DocumentQuotaLimit = 1;
            page.Login.SignIn(TeamStatus.Single, AccountProduct.Pro);
            Page.WaitFor(() => page.Get<IDocumentTranslateQuotaViewModel>().HasDocumentQuota);
            page.Drop(page.File("a.docx"), page.File("b.docx"));
            Assert.Empty(page.Get<IPendingFilesViewModel>().PendingFiles);
            var quotaReached = page.Dialogs.DocumentQuotaReachedView;
            Assert.Equal("Only 1 document translations left", quotaReached.Title);
            quotaReached.ShowUpgradeCommand.Execute(null);
            page.Documents.TryDeepLProCommand.Execute(null);
            page.Documents.UpgradeDeepLProSubscriptionCommand.Execute(null);
            Assert.Equal(new[] { "FileTooLargeGeneric", "DocumentQuotaReached 1", "ProSite doctrans-upgrade", "ProSite document-translation", "ProSite document-translation-upgrade" },
                page.Dialogs.Asked);
        }

        [Fact]
        public async Task PdfStrategyAndConsent()
        {
            using var page = new Page();
            (page.Dialogs.PdfTranslateStrategyAnswer, page.Dialogs.SavePdfTranslateStrategy) = (PdfTranslateStrategyChoiceResponse.DocumentTranslate, true);
            page.Drop(page.File("a.pdf"));
            page.Drop(page.File("b.pdf"));
            Assert.Equal(2, page.Get<IPendingFilesViewModel>().PendingFiles.Count);
            Assert.Equal(new[] { "PdfTranslateStrategyChoice" }, page.Dialogs.Asked);

            var consent = page.Get<PdfDocumentTranslateViewModel>();
            page.Dialogs.PdfNoticeAnswer = PdfNoticeResponse.ConfirmOnce;
            Assert.Equal(AskForConfirmationResult.ConfirmAlways, await consent.AskUserForDataPrivacyConfirm());
            page.Login.SignIn(TeamStatus.Single, AccountProduct.Pro);
            await consent.SavePdfFeatureAccountConsentAsync(CancellationToken.None);
            Assert.Equal(PdfFeatureStatus.Enabled, page.Service.PdfFeatureStatus);
            Assert.Equal(AskForConfirmationResult.AlreadyConfirmed, await consent.AskUserForDataPrivacyConfirm());
        }
    }
}
