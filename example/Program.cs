// Translates documents through the page's view models, as the desktop app would, with the stand-ins of stubs/.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Autofac;
using DeepL.Models.Account;
using DeepL.Stubs;
using DeepL.Utilities.Events;
using DeepL.ViewModels.DocumentTranslation;
using DeepL.ViewModels.DocumentTranslation.Quota;
using DeepL.ViewModels.Messages;

if (args.Length < 2)
{
    Console.WriteLine("Usage: dotnet run --project example -- <target language, e.g. de> <document> [<document> ...]");
    return 1;
}

var dataFolder = Path.Combine(Path.GetTempPath(), "document-translation-example");
Console.WriteLine($"Data folder: {dataFolder}");

var builder = new ContainerBuilder();
builder.RegisterModule(new DocumentTranslationModule { DataFolder = dataFolder });
builder.RegisterModule<HostStandInsModule>();
using (var container = builder.Build())
{
    var onlineService = container.Resolve<OnlineServiceStandIn>();
    onlineService.DocumentQuotaLimit = 10;
    container.Resolve<LoginFacadeStandIn>().SignIn(TeamStatus.Single, AccountProduct.Pro);

    var page = container.Resolve<IDocumentTranslateViewModel>();
    SpinWait.SpinUntil(() => !page.IsLoading, TimeSpan.FromSeconds(5));
    var pendingFiles = container.Resolve<IPendingFilesViewModel>();
    var quota = container.Resolve<IDocumentTranslateQuotaViewModel>();
    var targetLanguage = container.Resolve<ISelectedTargetLanguageViewModel>();
    var language = targetLanguage.PossibleLanguages
        .FirstOrDefault(possibleLanguage => string.Equals(possibleLanguage.Name, args[0], StringComparison.OrdinalIgnoreCase));
    if (language is null)
    {
        Console.WriteLine($"Not a target language: {args[0]}. Offered: {string.Join(", ", targetLanguage.PossibleLanguages.Select(possibleLanguage => possibleLanguage.Name))}");
        return 1;
    }

    targetLanguage.SelectedLanguage = language;

    var paths = args.Skip(1).Select(Path.GetFullPath).ToArray();
    container.Resolve<IEventAggregator>().Publish(new FileDropped(paths.Where(File.Exists).ToArray()));
    foreach (var pendingFile in pendingFiles.PendingFiles)
    {
        Console.WriteLine($"Pending: {pendingFile.DisplayName}");
    }

    foreach (var path in paths.Where(path => pendingFiles.PendingFiles.All(pendingFile => pendingFile.FullFilename != path)))
    {
        Console.WriteLine($"Not added: {path}");
    }

    page.TranslateCommand.Execute(null);
    onlineService.FinishQueuedDocuments();
    foreach (var document in page.Documents)
    {
        Console.WriteLine($"{document.FileName} -> {document.TargetFileName}: {document.ProgressState}, button {document.ButtonState}, error '{document.ErrorMessage}'");
    }

    SpinWait.SpinUntil(() => quota.DocumentQuotaUsed > 0 && quota.HasDocumentQuota, TimeSpan.FromSeconds(5));
    Console.WriteLine($"Document quota: {quota.DocumentQuotaUsed} of {quota.DocumentQuotaLimit} used, {quota.RemainingDocumentQuota} left");
}

Console.WriteLine($"The list of documents is saved in {dataFolder}");
return 0;
