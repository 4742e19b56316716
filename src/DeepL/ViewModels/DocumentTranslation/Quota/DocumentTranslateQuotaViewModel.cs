using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DeepL.Models.Account;
using DeepL.Models.DocumentTranslation;
using DeepL.Models.DocumentTranslation.Messages;
using DeepL.Models.Messages;
using DeepL.NativeApps.Windows.Texts;
using DeepL.Utilities;
using DeepL.Utilities.Events;
using DeepL.Utilities.Extensions;
using DeepL.Utilities.Logging;
using DeepL.Utilities.Scheduling;
using DeepL.ViewModels.Helper;
using DeepL.ViewModels.Messages;

namespace DeepL.ViewModels.DocumentTranslation.Quota
{
    internal class DocumentTranslateQuotaViewModel : ViewModelBase, IDocumentTranslateQuotaViewModel
    {
        private static readonly TimeSpan quotaDelay = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan quotaTimeout = TimeSpan.FromSeconds(10);
        private readonly ISubject<bool> quotaUpdates = new Subject<bool>();
        private readonly IDocumentScheduler documentScheduler;
        private readonly ILogger logger;
        private bool isLoggedIn;
        private long documentQuotaUsed;
        private long documentQuotaLimit;
        private long teamDocumentQuotaUsed;
        private long teamDocumentQuotaLimit;
        private bool isTeamMaster;
        private DateTimeOffset billingPeriodBegin;
        private DateTimeOffset billingPeriodEnd;

        public long DocumentQuotaUsed
        {
            get => this.documentQuotaUsed;
            set
            {
                if (!this.SetAndRaisePropertyChanged<long>(ref this.documentQuotaUsed, value, nameof(DocumentQuotaUsed)))
                    return;
                this.RaisePropertyChanged("IsDocumentQuotaReached");
                this.RaisePropertyChanged("HasDocumentQuota");
                this.RaisePropertyChanged("ShowQuotas");
            }
        }

        public long DocumentQuotaLimit
        {
            get => this.documentQuotaLimit;
            set
            {
                if (!this.SetAndRaisePropertyChanged<long>(ref this.documentQuotaLimit, value, nameof(DocumentQuotaLimit)))
                    return;
                this.RaisePropertyChanged("IsDocumentQuotaReached");
                this.RaisePropertyChanged("HasDocumentQuota");
                this.RaisePropertyChanged("ShowQuotas");
            }
        }

        public long RemainingDocumentQuota => this.DocumentQuotaLimit - this.documentQuotaUsed;

        public long TeamDocumentQuotaUsed
        {
            get => this.teamDocumentQuotaUsed;
            set
            {
                this.SetAndRaisePropertyChanged<long>(ref this.teamDocumentQuotaUsed, value, nameof(TeamDocumentQuotaUsed));
            }
        }

        public long TeamDocumentQuotaLimit
        {
            get => this.teamDocumentQuotaLimit;
            set
            {
                this.SetAndRaisePropertyChanged<long>(ref this.teamDocumentQuotaLimit, value, nameof(TeamDocumentQuotaLimit));
            }
        }

        public bool IsTeamMaster
        {
            get => this.isTeamMaster;
            private set
            {
                this.SetAndRaisePropertyChanged<bool>(ref this.isTeamMaster, value, nameof(IsTeamMaster));
            }
        }

        public string BillingPeriodRangeText => string.Format(
          Texts.doctrans_billing_current,
          this.BillingPeriodBegin.Date.ToShortDateString(),
          this.BillingPeriodEnd.Date.ToShortDateString());

        public DateTimeOffset BillingPeriodBegin
        {
            get => this.billingPeriodBegin;
            private set
            {
                if (!this.SetAndRaisePropertyChanged<DateTimeOffset>(ref this.billingPeriodBegin, value, nameof(BillingPeriodBegin)))
                    return;
                this.RaisePropertyChanged("BillingPeriodRangeText");
            }
        }

        public DateTimeOffset BillingPeriodEnd
        {
            get => this.billingPeriodEnd;
            private set
            {
                if (!this.SetAndRaisePropertyChanged<DateTimeOffset>(ref this.billingPeriodEnd, value, nameof(BillingPeriodEnd)))
                    return;
                this.RaisePropertyChanged("BillingPeriodRangeText");
            }
        }

        public bool IsDocumentQuotaReached
        {
            get => this.HasDocumentQuota && this.DocumentQuotaUsed >= this.DocumentQuotaLimit;
        }

        public bool HasDocumentQuota => this.DocumentQuotaLimit >= 1L;

        public bool ShowQuotas => this.HasDocumentQuota && this.IsLoggedIn;

        public bool IsLoggedIn
        {
            get => this.isLoggedIn;
            private set
            {
                if (!this.SetAndRaisePropertyChanged<bool>(ref this.isLoggedIn, value, nameof(IsLoggedIn)))
                    return;
                this.RaisePropertyChanged("ShowQuotas");
            }
        }

        public DocumentTranslateQuotaViewModel(
            IDocumentScheduler documentScheduler,
            ILoginFacade loginFacade,
            IEventAggregator events,
            ILogger logger,
            CompositeDisposable compositeDisposable,
            IHaveBackgroundScheduler haveBackgroundScheduler,
            IHaveMainScheduler haveMainScheduler,
            IDateTimeOffsetSource dateTimeOffsetSource)
        {
            this.documentScheduler = documentScheduler;
            this.logger = logger;
            loginFacade.ObserveUserChanges
                .Subscribe(change => this.IsLoggedIn = change.IsLoggedIn)
                .DisposeLaterBy(compositeDisposable);
            DateTimeOffset now = dateTimeOffsetSource.Now;
            this.billingPeriodBegin = now;
            this.billingPeriodEnd = now;
            this.quotaUpdates
                .Throttle(DocumentTranslateQuotaViewModel.quotaDelay, haveBackgroundScheduler.BackgroundScheduler)
                .SelectMany<bool, Quotas>(new Func<bool, Task<Quotas>>(this.LoadQuotas))
                .ObserveOn(haveMainScheduler.MainScheduler)
                .Subscribe(quotas =>
                {
                    this.IsTeamMaster = quotas.TeamStatus == TeamStatus.Team;
                    this.DocumentQuotaUsed = quotas.DocumentQuota.Count;
                    this.DocumentQuotaLimit = quotas.DocumentQuota.Limit;
                    this.TeamDocumentQuotaUsed = quotas.TeamDocumentQuota.Count;
                    this.TeamDocumentQuotaLimit = quotas.TeamDocumentQuota.Limit;
                    this.BillingPeriodBegin = quotas.Interval.Begin;
                    this.BillingPeriodEnd = quotas.Interval.End;
                 }).DisposeLaterBy(compositeDisposable);
            loginFacade.ObserveUserChanges.Subscribe(change => this.quotaUpdates.OnNext(change.IsLoggedIn)).DisposeLaterBy(compositeDisposable);
            events.Observe<DocumentTranslationCompleted>().Merge<Message>(events.Observe<DocumentTranslateFile>()).Subscribe(_ => quotaUpdates.OnNext(this.isLoggedIn)).DisposeLaterBy(compositeDisposable);
        }

        private async Task<Quotas> LoadQuotas(bool loggedIn)
        {
            if (!loggedIn)
                return Quotas.Empty;
            int timeout = Convert.ToInt32(DocumentTranslateQuotaViewModel.quotaTimeout.TotalMilliseconds);
            try
            {
                using (var cancel = new CancellationTokenSource(timeout))
                    return await this.documentScheduler.GetQuotas(cancel.Token);
            }
            catch (Exception ex)
            {
                this.logger.Warning("Exception during retrieving quotas: {Exception}", ex);
                return Quotas.Empty;
            }
        }
    }
}
