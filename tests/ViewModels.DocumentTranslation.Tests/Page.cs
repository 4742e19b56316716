/*
 * Builds the document translation page from DocumentTranslationModule and HostStandInsModule in an
 * Autofac container, and gives tests short ways to drive it: make sized files in Folder, publish
 * FileDropped through the IEventAggregator, run TranslateCommand and collect published messages.
 * The constructor waits for loading to end, so every helper starts on a loaded page.
 */
using System.Collections.ObjectModel;
using Autofac;
using DeepL.Models.Account;
using DeepL.Stubs;
using DeepL.Utilities.Events;
using DeepL.ViewModels.DocumentTranslation;
using DeepL.ViewModels.Messages;
using Xunit;

namespace DeepL.Tests
{
    // The page as the desktop app builds it, with the stand-ins and a data folder of its own.
    internal sealed class Page : IDisposable
    {
        private readonly IContainer container;

        public string Folder { get; }
        public IDocumentTranslateViewModel Documents { get; }
        /// <summary>
        /// Each access resolves from the container, so these return whatever instances the
        /// registered modules hand out.
        /// </summary>
        public LoginFacadeStandIn Login => Get<LoginFacadeStandIn>();
        public OnlineServiceStandIn Service => Get<OnlineServiceStandIn>();
        public DialogsStandIn Dialogs => Get<DialogsStandIn>();

        public Page(string folder = null)
        {
            // The page's main thread is the test's own, not the runner's pool.
            SynchronizationContext.SetSynchronizationContext(null);
            // Passing an earlier page's Folder reopens the same data folder; without one, each
            // page gets a fresh temporary directory.
            Folder = folder ?? Directory.CreateTempSubdirectory().FullName;
            var builder = new ContainerBuilder();
            // Page data lives in Folder/data, apart from the files that File writes into Folder
            // itself.
            builder.RegisterModule(new DocumentTranslationModule { DataFolder = Path.Combine(Folder, "data") });
            builder.RegisterModule<HostStandInsModule>();
            container = builder.Build();
            Documents = Get<IDocumentTranslateViewModel>();
            WaitFor(() => !Documents.IsLoading);
        }

        public T Get<T>() => container.Resolve<T>();

        public void SignIn() => Login.SignIn(TeamStatus.Single, AccountProduct.Pro);

        /// <summary>
        /// Creates or overwrites the file with the given length, e.g. File("a.pdf") gives a 10-byte
        /// Folder/a.pdf.
        /// </summary>
        public string File(string name, long size = 10)
        {
            var path = Path.Combine(Folder, name);
            using var stream = System.IO.File.Create(path);
            stream.SetLength(size);
            return path;
        }

        public ReadOnlyObservableCollection<PendingFileViewModel> PendingFiles => Get<IPendingFilesViewModel>().PendingFiles;

        public void Drop(params string[] paths) => Get<IEventAggregator>().Publish(new FileDropped(paths));

        public void Translate(params string[] names)
        {
            // All names go out in one FileDropped before the command runs.
            Drop(names.Select(name => File(name)).ToArray());
            Documents.TranslateCommand.Execute(null);
        }

        public List<T> Record<T>()
        {
            var messages = new List<T>();
            // Only messages published after this call are caught, and the subscription lasts as
            // long as the container.
            Get<IEventAggregator>().Observe<T>().Subscribe(messages.Add);
            return messages;
        }

        /// <summary>
        /// Polls the condition for up to five seconds and fails the test if it never becomes true.
        /// </summary>
        public static void WaitFor(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(5)));

        public void Dispose() => container.Dispose();
    }
}
