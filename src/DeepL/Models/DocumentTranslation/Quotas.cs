using System;
using DeepL.Models.Account;

namespace DeepL.Models.DocumentTranslation
{
    public sealed record Quota(long Count, long Limit);

    public sealed record QuotaInterval(DateTimeOffset Begin, DateTimeOffset End);

    public sealed record Quotas(TeamStatus TeamStatus, Quota DocumentQuota, Quota TeamDocumentQuota, QuotaInterval Interval)
    {
        public static readonly Quotas Empty = new Quotas(TeamStatus.None, new Quota(0, 0), new Quota(0, 0), new QuotaInterval(default, default));
    }
}
