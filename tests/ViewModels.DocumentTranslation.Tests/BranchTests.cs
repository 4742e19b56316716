using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DeepL.Models.Account;
using DeepL.Models.DocumentTranslation;
using DeepL.Models.DocumentTranslation.Formality;
using DeepL.Models.DocumentTranslation.Pdf;
using DeepL.Models.Glossary;
using DeepL.Models.OptionsHandling;
using DeepL.ViewModels.Dialogs.Display;
using DeepL.ViewModels.DocumentTranslation;
using DeepL.ViewModels.DocumentTranslation.Formality;
using DeepL.ViewModels.DocumentTranslation.Glossary;
using DeepL.ViewModels.DocumentTranslation.Pdf;
using DeepL.ViewModels.MainWindow;
using DeepL.ViewModels.Messages;
using Xunit;

namespace DeepL.Tests
{
    // The branches that the jobs rest on.
    public class BranchTests
    {
        private const long elevenMiB = 11 * 1024 * 1024;

        [Fact]
        public void TooLargeFiles()
        {
            using var page = new Page();
            var pendingFiles = page.Get<IPendingFilesViewModel>().PendingFiles;
            var ocr = page.Record<OcrPdfFile>();
            var small = page.File("small.docx");
            var pdf = page.File("big.pdf", elevenMiB);
            page.Dialogs.FileTooLargeAnswer = FileTooLargeAnswer.LearnMore;

            page.Drop(small, page.File("big.docx", elevenMiB));
            page.Drop(pdf);
            page.Dialogs.FileTooLargeAnswer = FileTooLargeAnswer.ExtractText;
            page.Drop(pdf);
            Assert.Equal(new[] { small }, pendingFiles.Select(file => file.FullFilename));
            Assert.Equal(pdf, ocr.Single().Filepath);
            Assert.Equal(MainWindowTab.Text, page.Get<IMainWindowStateViewModel>().SelectedTab);

            page.Login.SignIn(TeamStatus.Single, AccountProduct.Pro);
            var tooLargeForPro = page.File("huge.docx", 31 * 1024 * 1024);
            page.Drop(tooLargeForPro);
            Assert.Equal(new[] { small, tooLargeForPro }, pendingFiles.Select(file => file.FullFilename));
            Assert.Equal(new[] { "FileTooLargeGeneric", "ProSite document-translation-size-dialog", "FileTooLargePdf False",
                "ProSite document-translation-size-dialog-pdf", "FileTooLargePdf False" }, page.Dialogs.Asked);
        }

        [Fact]
        public void PdfStrategyIsAskedForASinglePdf()
        {
            using var page = new Page();
            var pendingFiles = page.Get<IPendingFilesViewModel>().PendingFiles;
            var ocr = page.Record<OcrPdfFile>();
            var pdf = page.File("a.pdf");

            page.Dialogs.PdfTranslateStrategyAnswer = PdfTranslateStrategyChoiceResponse.Ocr;
            page.Drop(pdf);
            Assert.Equal(pdf, ocr.Single().Filepath);
            page.Dialogs.PdfTranslateStrategyAnswer = PdfTranslateStrategyChoiceResponse.Cancel;
            page.Drop(pdf);
            Assert.Single(ocr);
            Assert.Empty(pendingFiles);

            page.Drop(pdf, page.File("b.docx"));
            Assert.Equal(2, pendingFiles.Count);
            Assert.Equal(2, page.Dialogs.Asked.Count);
        }

        [Fact]
        public void TargetFolderStrategies()
        {
            using var page = new Page();
            var preferences = page.Get<IUserPreferencesHandling>();
            var chosen = Directory.CreateDirectory(Path.Combine(page.Folder, "chosen")).FullName;
            var missing = Path.Combine(page.Folder, "missing");
            page.Get<IFormalitiesViewModel>().SelectedFormality = DocTransFormalityViewModel.Formal;
            void Translate()
            {
                page.Drop(page.File("a.docx"));
                page.Documents.TranslateCommand.Execute(null);
            }

            preferences.DocTransSaveFolderStrategy = DocTransSaveFolderStrategy.AskEverytime;
            Translate();
            Assert.Empty(page.Service.Documents);
            page.Dialogs.ChosenFolder = chosen;
            page.Documents.TranslateCommand.Execute(null);
            Assert.Equal(Path.Combine(chosen, "a en-GB.docx"), page.Service.Documents.Single().TargetFileName);
            Assert.Equal(DocTransFormality.Default, page.Service.Documents.Single().Formality);

            (preferences.DocTransSaveFolderStrategy, preferences.DocTransSaveFolder) = (DocTransSaveFolderStrategy.AskOnlyNecessary, missing);
            Translate();
            Assert.Equal(chosen, preferences.DocTransSaveFolder);
            Translate();
            Assert.Equal(3, page.Service.Documents.Count(document => Path.GetDirectoryName(document.TargetFileName) == chosen));
            Assert.Equal(new[] { "WritableFolder Yes ", "WritableFolder Yes ", $"WritableFolder No {missing}" }, page.Dialogs.Asked);
        }

        [Fact]
        public void RetryAndOpenAfterErrors()
        {
            using var page = new Page();
            var source = page.File("a.docx");
            page.Drop(source);
            page.Documents.TranslateCommand.Execute(null);
            page.Service.FinishQueuedDocuments();
            var document = page.Documents.Documents.Single();

            File.Delete(document.TargetFileName);
            page.Documents.OpenDocumentCommand.Execute(document);
            Assert.Equal(DocumentErrorKind.FileReadingFailed, document.Status.DocumentError.Kind);
            Assert.Equal((DocumentTranslationProgressState.Failed, DocumentTranslationButtonState.Remove), (document.ProgressState, document.ButtonState));

            document.Status = DocumentStatuses.Failed("", "", DocumentErrorKind.TranslationLanguageNotSupported, null);
            page.Documents.RetryDocumentCommand.Execute(document);
            Assert.Empty(page.Documents.Documents);
            Assert.Equal(source, page.Get<IPendingFilesViewModel>().PendingFiles.Single().FullFilename);
        }

        [Fact]
        public void GlossariesReloadAtOnceOnlyAfterAFailure()
        {
            using var page = new Page();
            var glossaries = page.Get<IGlossariesViewModel>();
            var window = page.Get<IMainWindowStateViewModel>();
            page.Login.SignIn(TeamStatus.Single, AccountProduct.Pro);
            page.Service.Termbases.Add(new Termbase("a", "A", new TermDictionaryInfo[0]));
            void ShowWindow()
            {
                window.IsActive = false;
                window.IsActive = true;
            }

            page.Service.IsUnreachable = true;
            window.IsVisible = true;
            window.SelectedTab = MainWindowTab.Document;
            Assert.True(glossaries.IsGlossaryLoadingError);
            page.Service.IsUnreachable = false;
            ShowWindow();
            Assert.Single(glossaries.PossibleGlossaries);
            page.Service.Termbases.Add(new Termbase("b", "B", new TermDictionaryInfo[0]));
            ShowWindow();
            Assert.Single(glossaries.PossibleGlossaries);
        }

        [Fact]
        public async Task ConsentForEachFeatureStatusAndTeamRole()
        {
            using var page = new Page();
            var consent = page.Get<PdfDocumentTranslateViewModel>();
            async Task<AskForConfirmationResult> Ask(PdfFeatureStatus status, TeamStatus teamStatus)
            {
                page.Service.PdfFeatureStatus = status;
                page.Login.SignIn(teamStatus, AccountProduct.Pro);
                return await consent.AskUserForDataPrivacyConfirm();
            }

            Assert.Equal(AskForConfirmationResult.NotAccepted, await consent.AskUserForDataPrivacyConfirm());
            (page.Dialogs.PdfNoticeAnswer, page.Dialogs.PdfSaveConfirmationAnswer) = (PdfNoticeResponse.ConfirmSaved, PdfSaveConfirmationResponse.Cancel);
            page.Service.PdfFeatureStatus = PdfFeatureStatus.Enabled;
            Assert.Equal(AskForConfirmationResult.ConfirmAlways, await Ask(PdfFeatureStatus.MissingAccountApproval, TeamStatus.Single));
            Assert.Equal(PdfFeatureStatus.MissingAccountApproval, page.Service.PdfFeatureStatus);

            page.Dialogs.PdfTeamAdminRestrictionAnswer = PdfTeamAdminRestrictionResponse.VisitTranslationSettings;
            Assert.Equal(AskForConfirmationResult.NotAccepted, await Ask(PdfFeatureStatus.MissingTeamApproval, TeamStatus.Admin));
            Assert.Equal(AskForConfirmationResult.NotAccepted, await Ask(PdfFeatureStatus.MissingTeamApproval, TeamStatus.Member));
            Assert.Equal(AskForConfirmationResult.Failed, await Ask(PdfFeatureStatus.MissingTeamApproval, TeamStatus.None));
            page.Service.TeamStatus = TeamStatus.Member;
            Assert.Equal(AskForConfirmationResult.NotAccepted, await Ask(PdfFeatureStatus.Disabled, TeamStatus.None));
            page.Dialogs.PdfWrittenAuthorizationRequiredAnswer = PdfWrittenAuthorizationRequiredResponse.VisitSalesPage;
            Assert.Equal(AskForConfirmationResult.NotAccepted, await Ask(PdfFeatureStatus.Disabled, TeamStatus.Single));
            Assert.Equal(new[] { "PdfDataPrivacyNotice", "PdfDataPrivacyNotice", "PdfSaveConfirmation", "PdfTeamAdminRestrictionNotice", "TranslationSettings",
                "PdfTeamRestrictionNotice", "PdfTeamRestrictionNotice", "PdfWrittenAuthorizationRequiredNotice", "SalesSite" }, page.Dialogs.Asked);
        }
    }
}
