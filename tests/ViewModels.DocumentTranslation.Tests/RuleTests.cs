using System;
using System.Globalization;
using System.IO;
using DeepL.Models.Account;
using DeepL.Models.DocumentTranslation;
using DeepL.Models.DocumentTranslation.Formality;
using DeepL.Models.DocumentTranslation.Pdf;
using DeepL.Models.Glossary;
using DeepL.Models.Localization;
using DeepL.Models.OptionsHandling;
using DeepL.NativeApps.Windows.Texts;
using DeepL.Stubs;
using DeepL.Utilities.FileSystem;
using DeepL.ViewModels.DocumentTranslation;
using DeepL.ViewModels.DocumentTranslation.Glossary;
using DeepL.ViewModels.DocumentTranslation.Pdf;
using DeepL.ViewModels.DocumentTranslation.Quota;
using Xunit;
using static DeepL.ViewModels.DocumentTranslation.DocumentTranslationButtonState;
using static DeepL.ViewModels.DocumentTranslation.DocumentTranslationProgressState;

namespace DeepL.Tests
{
    public class RuleTests
    {
        private static Document Document(Status status, DocumentErrorKind? kind = null, string path = "/docs/a.docx")
        {
            return new Document(path, CultureInfo.GetCultureInfo("de"), DateTimeOffset.Now, null, "/docs/a de.docx", DocTransFormality.Default, null)
            {
                Status = kind is { } errorKind ? DocumentStatuses.Failed("", "", errorKind, null) : new DocumentStatus(status)
            };
        }

        [Theory]
        [InlineData(Status.UploadQueued, null, Cancel)]
        [InlineData(Status.Done, null, Open)]
        [InlineData(Status.Failed, DocumentErrorKind.FileTooLarge, Remove)]
        [InlineData(Status.Failed, DocumentErrorKind.LanguageDetectionFailed, Ok)]
        [InlineData(Status.Failed, DocumentErrorKind.NetworkError, Retry)]
        [InlineData(Status.Canceled, null, Cancel)]
        [InlineData(Status.Deleted, null, Remove)]
        public void ButtonStateFollowsStatusAndError(Status status, DocumentErrorKind? kind, DocumentTranslationButtonState expected)
        {
            Assert.Equal(expected, new DocumentTranslationButtonStateMapper().Map(Document(status, kind)));
        }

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
            var mapper = new DocumentTranslationErrorMessageMessageMapper(new Cultures(), login);

            Assert.Equal("", mapper.Map(Document(Status.Done)));
            Assert.Equal(string.Format(Texts.doctrans_error_file_too_big, 30), mapper.Map(Document(Status.Failed, DocumentErrorKind.FileTooLarge)));
            Assert.Equal(string.Format(Texts.doctrans_error_extension_not_supported, ".odt"),
                mapper.Map(Document(Status.Failed, DocumentErrorKind.RejectedExtension, "/docs/a.odt")));
            Assert.Equal(Texts.doctrans_translation_error, mapper.Map(Document(Status.Failed, DocumentErrorKind.QuotaExceeded)));
            Assert.Equal(Texts.documents_error_translation_tooManyCharacters_free, mapper.Map(Document(Status.Failed, DocumentErrorKind.TranslationTooManyCharacters)));
            login.SignIn(TeamStatus.Single, AccountProduct.Pro);
            Assert.Equal(Texts.documents_error_translation_tooManyCharacters_pro, mapper.Map(Document(Status.Failed, DocumentErrorKind.TranslationTooManyCharacters)));
        }

        [Fact]
        public void UnusedFileNameCountsUpWhileTheNameIsTaken()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var german = CultureInfo.GetCultureInfo("de");
            var fileSystem = new LocalFileSystem();

            Assert.Equal(Path.Combine(folder, "a de.docx"), DocumentTranslationHelper.DetermineUnusedFileName(fileSystem, folder, "/x/a.docx", german));
            File.WriteAllText(Path.Combine(folder, "a de.docx"), "");
            Assert.Equal(Path.Combine(folder, "a de (1).docx"), DocumentTranslationHelper.DetermineUnusedFileName(fileSystem, folder, "/x/a.docx", german));
            File.WriteAllText(Path.Combine(folder, "a de (1).docx"), "");
            Assert.Equal(Path.Combine(folder, "a de (2).docx"), DocumentTranslationHelper.DetermineUnusedFileName(fileSystem, folder, "/x/a.docx", german));
        }

        [Fact]
        public void LanguagePairIsFilteredByItsDirections()
        {
            var pair = new GlossaryLanguagePairViewModel(new TermDictionaryInfo(CultureInfo.GetCultureInfo("de"), CultureInfo.GetCultureInfo("en")));

            Assert.True(pair.IsFiltered("", "en"));
            Assert.True(pair.IsFiltered("DE", "en"));
            Assert.False(pair.IsFiltered("en", "de"));
            pair.IsBidirectional = true;
            Assert.True(pair.IsFiltered("en", "de"));
            Assert.False(pair.IsFiltered("en", "fr"));
        }

        [Fact]
        public void QuotaReachedDialogSpeaksToEachTeamStatus()
        {
            using var page = new Page();
            var dialog = page.Get<Func<long, DocumentQuotaReachedViewModel>>();

            var signedOut = dialog(2);
            Assert.Equal(Texts.doctrans_error_too_many_translations_at_once.Replace("\u00A0", " "), signedOut.Title);
            Assert.Equal("Please select at most 2 documents.", signedOut.Description);
            Assert.False(signedOut.ShowUpgradeButton);

            page.Login.SignIn(TeamStatus.Member, AccountProduct.Pro);
            Assert.Equal("Only 2 document translations left", dialog(2).Title);
            Assert.Equal(Texts.doctrans_error_needMoreTranslations, dialog(2).Description);
            Assert.False(dialog(2).ShowUpgradeButton);

            foreach (var teamStatus in new[] { TeamStatus.Single, TeamStatus.Admin })
            {
                page.Login.SignIn(teamStatus, AccountProduct.Pro);
                Assert.Equal(string.Format(Texts.doctrans_error_selectFewerDocuments, 2), dialog(2).Description);
                Assert.True(dialog(2).ShowUpgradeButton);
            }

            page.Login.SignIn(TeamStatus.Single, AccountProduct.ProUltimate);
            Assert.False(dialog(2).ShowUpgradeButton);
        }

        [Fact]
        public void StrategyChoiceIsSavedOnlyWhenAskedTo()
        {
            using var page = new Page();
            var preferences = page.Get<IUserPreferencesHandling>();
            var choice = page.Get<PdfTranslateStrategyChoiceViewModel>();

            choice.OcrCommand.Execute(null);
            Assert.Equal(PdfTranslateStrategyChoiceResponse.Ocr, choice.ChoiceResponse);
            Assert.Equal(PdfTranslateStrategy.Ask, preferences.PdfTranslateStrategy);

            choice.IsSavePreference = true;
            choice.DocumentTranslateCommand.Execute(null);
            Assert.Equal(PdfTranslateStrategy.DocumentTranslateOnly, preferences.PdfTranslateStrategy);
            choice.CancelCommand.Execute(null);
            Assert.Equal(PdfTranslateStrategy.DocumentTranslateOnly, preferences.PdfTranslateStrategy);
        }
    }
}
