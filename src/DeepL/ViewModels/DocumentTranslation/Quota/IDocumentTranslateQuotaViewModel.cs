/*
 * Exposes the personal and team document quota figures as long values. It also gives flags for
 * whether a quota exists, whether it is reached and whether it should be shown, plus the billing
 * period text.
 */
using System.ComponentModel;

namespace DeepL.ViewModels.DocumentTranslation.Quota
{
    public interface IDocumentTranslateQuotaViewModel : INotifyPropertyChanged
    {
        long DocumentQuotaUsed { get; }
        long DocumentQuotaLimit { get; }
        long RemainingDocumentQuota { get; }
        bool HasDocumentQuota { get; }
        bool IsDocumentQuotaReached { get; }
        long TeamDocumentQuotaUsed { get; }
        long TeamDocumentQuotaLimit { get; }
        bool IsTeamMaster { get; }
        bool ShowQuotas { get; }
        string BillingPeriodRangeText { get; }
    }
}
