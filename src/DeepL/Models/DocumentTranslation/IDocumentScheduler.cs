using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace DeepL.Models.DocumentTranslation
{
    public interface IDocumentTranslate
    {
        Task<Quotas> GetQuotas(CancellationToken token);
    }

    public interface IDocumentScheduler : IDocumentTranslate
    {
        ReadOnlyObservableCollection<Document> Documents { get; }
        Task<IList<Document>> AddDocuments(IEnumerable<Document> documents);
        void AddDocument(Document document);
        void CancelDocument(Document document);
        void RemoveDocument(Document document);
        void InsertDocuments(IEnumerable<Document> documents);
    }
}
