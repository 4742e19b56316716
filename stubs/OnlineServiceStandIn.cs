// Stand-in for the translator's online service (IDocumentScheduler, IDocumentTranslate, IGlossaryRequester,
// IPdfApprovalService). FinishQueuedDocuments plays the server finishing: it writes each queued document's target
// file from its source. Quotas count the documents it finished against the limits the caller sets.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DeepL.Models.Account;
using DeepL.Models.DocumentTranslation;
using DeepL.Models.DocumentTranslation.Messages;
using DeepL.Models.DocumentTranslation.Pdf;
using DeepL.Models.Glossary;
using DeepL.Utilities.Events;

namespace DeepL.Stubs
{
    public class OnlineServiceStandIn : IDocumentScheduler, IGlossaryRequester, IPdfApprovalService
    {
        private readonly ObservableCollection<Document> documents = new ObservableCollection<Document>();
        private readonly IEventPublisher events;
        private int finishedDocuments;

        public ReadOnlyObservableCollection<Document> Documents { get; }
        public long DocumentQuotaLimit { get; set; }
        public long TeamDocumentQuotaLimit { get; set; }
        public TeamStatus TeamStatus { get; set; }
        public List<Termbase> Termbases { get; } = new List<Termbase>();
        public PdfFeatureStatus PdfFeatureStatus { get; set; } = PdfFeatureStatus.MissingAccountApproval;

        // While the service cannot be reached, glossaries and quotas fail.
        public bool IsUnreachable { get; set; }

        public OnlineServiceStandIn(IEventPublisher events)
        {
            this.events = events;
            Documents = new ReadOnlyObservableCollection<Document>(documents);
        }

        public Task<IList<Document>> AddDocuments(IEnumerable<Document> newDocuments)
        {
            IList<Document> added = newDocuments.ToList();
            foreach (var document in added)
            {
                AddDocument(document);
            }

            return Task.FromResult(added);
        }

        public void AddDocument(Document document)
        {
            document.Status = new DocumentStatus(Status.UploadQueued);
            documents.Add(document);
        }

        public void CancelDocument(Document document) => document.Status = new DocumentStatus(Status.Canceled);

        public void RemoveDocument(Document document) => documents.Remove(document);

        public void InsertDocuments(IEnumerable<Document> savedDocuments)
        {
            foreach (var document in savedDocuments)
            {
                documents.Add(document);
            }
        }

        public void FinishQueuedDocuments()
        {
            foreach (var document in documents.Where(document => document.Status.Status == Status.UploadQueued).ToList())
            {
                // Copies the source unchanged instead of translating it. File.Copy throws if the
                // target already exists.
                File.Copy(document.FileName, document.TargetFileName);
                document.Status = new DocumentStatus(Status.Done);
                finishedDocuments++;
                events.Publish(new DocumentTranslationCompleted(document,
                    new FileInfo(document.FileName).Length,
                    (long)(DateTimeOffset.UtcNow - document.Time).TotalMilliseconds));
            }
        }

        public Task<Quotas> GetQuotas(CancellationToken token)
        {
            var now = DateTimeOffset.Now;
            var periodBegin = new DateTimeOffset(now.Year, now.Month, 1, 0, 0, 0, now.Offset);
            // Both quotas use the one count of documents finished here, so personal and team usage
            // are always equal. The period spans the first to the last day of the current month.
            return Reach(() => new Quotas(TeamStatus,
                new Quota(finishedDocuments, DocumentQuotaLimit),
                new Quota(finishedDocuments, TeamDocumentQuotaLimit),
                new QuotaInterval(periodBegin, periodBegin.AddMonths(1).AddDays(-1))));
        }

        public Task<IEnumerable<Termbase>> GetTermbases() => Reach(() => Termbases.ToList().AsEnumerable());

        /// <summary>
        /// Unlike glossaries and quotas, this answers even while IsUnreachable is set.
        /// </summary>
        public Task<PdfFeatureStatus> GetPdfFeatureStatusAsync() => Task.FromResult(PdfFeatureStatus);

        public Task SetPdfFeatureAccountConsentAsync(bool consent, CancellationToken token = default)
        {
            PdfFeatureStatus = consent ? PdfFeatureStatus.Enabled : PdfFeatureStatus.MissingAccountApproval;
            return Task.CompletedTask;
        }

        private Task<T> Reach<T>(Func<T> answer) =>
            IsUnreachable ? Task.FromException<T>(new HttpRequestException("The service cannot be reached.")) : Task.FromResult(answer());
    }
}
