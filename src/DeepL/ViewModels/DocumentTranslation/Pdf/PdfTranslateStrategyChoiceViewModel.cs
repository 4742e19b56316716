/*
 * Backs a dialog where the user picks OCR, direct document translation or cancel for a PDF, and
 * can keep that pick as the default strategy. Each command only sets ChoiceResponse, and its
 * setter writes the preference when IsSavePreference is on.
 */
using System.Windows.Input;
using DeepL.Models.DocumentTranslation.Pdf;
using DeepL.Models.OptionsHandling;
using DeepL.ViewModels.Helper;

namespace DeepL.ViewModels.DocumentTranslation.Pdf
{
    public class PdfTranslateStrategyChoiceViewModel : ViewModelBase
    {
        private readonly IUserPreferencesHandling userPreferencesHandling;
        private bool isSavePreference;
        public bool IsSavePreference
        {
            get => isSavePreference;
            set => SetAndRaisePropertyChanged(ref isSavePreference, value);
        }

        /// <summary>
        /// Starts as Cancel, so a dialog closed without any command reads as cancelled.
        /// </summary>
        private PdfTranslateStrategyChoiceResponse response = PdfTranslateStrategyChoiceResponse.Cancel;
        public PdfTranslateStrategyChoiceResponse ChoiceResponse
        {
            get => response;
            private set
            {
                // The preference is written only when the response changes to a value other than
                // Cancel while IsSavePreference is true, so the checkbox must be set before the
                // command runs. For example, with saving on, OcrCommand stores
                // OcrThenDocumentTranslate. Running the same command twice writes once, and any
                // other value falls back to Default.
                if (SetAndRaisePropertyChanged(ref response, value) && value != PdfTranslateStrategyChoiceResponse.Cancel)
                {
                    if (IsSavePreference)
                    {
                        userPreferencesHandling.PdfTranslateStrategy = value == PdfTranslateStrategyChoiceResponse.Ocr
                            ? PdfTranslateStrategy.OcrThenDocumentTranslate
                            : value == PdfTranslateStrategyChoiceResponse.DocumentTranslate
                                ? PdfTranslateStrategy.DocumentTranslateOnly
                                : PdfTranslateStrategy.Default;
                    }
                }
            }
        }
        public ICommand CancelCommand { get; }
        public ICommand OcrCommand { get; }
        public ICommand DocumentTranslateCommand { get; }

        public PdfTranslateStrategyChoiceViewModel(IUserPreferencesHandling userPreferencesHandling)
        {
            this.userPreferencesHandling = userPreferencesHandling;
            CancelCommand = new SimpleCommand(() => ChoiceResponse = PdfTranslateStrategyChoiceResponse.Cancel);
            OcrCommand = new SimpleCommand(() => ChoiceResponse = PdfTranslateStrategyChoiceResponse.Ocr);
            DocumentTranslateCommand = new SimpleCommand(() => ChoiceResponse = PdfTranslateStrategyChoiceResponse.DocumentTranslate);
        }
    }
}
