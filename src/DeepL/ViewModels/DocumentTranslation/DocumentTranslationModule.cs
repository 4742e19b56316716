using System;
using System.IO;
using System.Reactive.Disposables;
using Autofac;
using DeepL.Models.DocumentTranslation;
using DeepL.Models.DocumentTranslation.Pdf;
using DeepL.Models.Localization;
using DeepL.Models.OptionsHandling;
using DeepL.Utilities;
using DeepL.Utilities.Culture;
using DeepL.Utilities.Events;
using DeepL.Utilities.FileSystem;
using DeepL.Utilities.Logging;
using DeepL.Utilities.Scheduling;
using DeepL.ViewModels.DocumentTranslation.Formality;
using DeepL.ViewModels.DocumentTranslation.Glossary;
using DeepL.ViewModels.DocumentTranslation.Pdf;
using DeepL.ViewModels.DocumentTranslation.Quota;
using DeepL.ViewModels.Localization;
using DeepL.ViewModels.MainWindow;
using DeepL.ViewModels.MainWindow.Display;

namespace DeepL.ViewModels.DocumentTranslation
{
    // The document-translation page with its dialogs and own services. The host adds the sign-in, the online
    // service, the dialogs, the browser and the experiments.
    public class DocumentTranslationModule : Module
    {
        // Where the preferences and the list of translated documents are kept between starts.
        public string DataFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DeepL");

        /// <summary>
        /// Registrations without SingleInstance give a new object on every resolve. Those with
        /// SingleInstance share one object for the container's lifetime.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // This one instance is handed to every component that takes a CompositeDisposable,
            // such as the quota view model. Disposing it ends all their subscriptions together.
            builder.Register(_ => new CompositeDisposable()).SingleInstance();
            // The same instance serves both interfaces, so whatever is published through
            // IEventPublisher reaches the observers of IEventAggregator.
            builder.RegisterType<EventAggregator>().As<IEventAggregator, IEventPublisher>().SingleInstance();
            builder.RegisterType<Schedulers>().As<IHaveMainScheduler, IHaveBackgroundScheduler>().SingleInstance();
            builder.RegisterType<SystemDateTimeOffsetSource>().As<IDateTimeOffsetSource>();
            builder.RegisterType<ConsoleErrorLogger>().As<ILogger>();
            builder.RegisterType<LocalFileSystem>().As<IFileSystem>();
            // DataFolder is read when the lambda runs at first resolve, not during Load, so a
            // change made before that resolve still applies.
            builder.Register(_ => new UserPreferencesHandling(DataFolder)).As<IUserPreferencesHandling>().SingleInstance();
            // This is not a singleton, so each resolve creates a new handler over the same folder.
            builder.Register(_ => new SavedDocumentTranslationsHandling(DataFolder)).As<ISavedDocumentTranslationsHandling>();
            builder.RegisterType<SupportedFileExtensions>().As<ISupportedFileExtensions>();
            builder.RegisterType<Cultures>().As<ICultures>();
            builder.RegisterType<CurrentCultureInfo>().As<ICurrentCultureInfo>();
            builder.RegisterType<CulturesViewModel>().As<ICulturesViewModel>().SingleInstance();
            builder.RegisterType<FormalitiesViewModel>().As<IFormalitiesViewModel>().SingleInstance();
            // One instance sits behind both interfaces, so a page switch updates the state that
            // others observe.
            builder.RegisterType<MainWindowStateViewModel>().As<IMainWindowStateViewModel, ISwitchMainWindowPage>().SingleInstance();

            builder.RegisterType<DocumentTranslationButtonStateMapper>().As<IDocumentTranslationButtonStateMapper>();
            builder.RegisterType<DocumentTranslationProgressStateMapper>().As<IDocumentTranslationProgressStateMapper>();
            builder.RegisterType<DocumentTranslationErrorMessageMapper>().As<IDocumentTranslationErrorMessageMapper>();
            // Document is not registered, so it has to be supplied at resolve time, for example
            // through Func<Document, DocumentViewModel>. Each resolve gives a new view model.
            builder.RegisterType<DocumentViewModel>();
            builder.RegisterType<GlossaryViewModel>();
            builder.RegisterType<GlossariesViewModel>().As<IGlossariesViewModel>().SingleInstance();
            builder.RegisterType<SelectedTargetLanguageViewModel>().As<ISelectedTargetLanguageViewModel>().SingleInstance();
            builder.RegisterType<DocumentFileHandling>().SingleInstance();
            builder.RegisterType<PendingFilesViewModel>().As<IPendingFilesViewModel>().SingleInstance();
            builder.RegisterType<DocumentTranslateQuotaViewModel>().As<IDocumentTranslateQuotaViewModel>().SingleInstance();
            builder.RegisterType<DocumentQuotaReachedViewModel>();
            builder.RegisterType<FileTooLargeViewModel>().As<IFileTooLargeViewModel>();
            builder.RegisterType<PdfTranslateStrategyChoiceViewModel>();
            // The same singleton is returned as itself and as IPrivacyPolicyConfirm.
            builder.RegisterType<PdfDocumentTranslateViewModel>().AsSelf().As<IPrivacyPolicyConfirm>().SingleInstance();
            builder.RegisterType<DocumentTranslateViewModel>().As<IDocumentTranslateViewModel>().SingleInstance();
        }
    }
}
