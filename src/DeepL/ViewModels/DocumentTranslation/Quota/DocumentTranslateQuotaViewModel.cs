/*
 * Holds the current user's document quota, team quota and billing period, and reloads them from
 * documentScheduler. A user change pushes the new login state into quotaUpdates.
 * DocumentTranslationCompleted and DocumentTranslateFile push the cached isLoggedIn instead.
 * Requests are throttled by one second on the background scheduler, loaded by LoadQuotas, and
 * applied to the properties on the main scheduler. Each setter raises its dependent properties
 * only when its value really changes.
 */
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
        /// <summary>
        /// Each item is the login state that the next load should use. Nothing else triggers a
        /// load.
        /// </summary>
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
            get => documentQuotaUsed;
            set
            {
                // SetAndRaisePropertyChanged returns false when the value is unchanged, so the
                // dependent properties are raised only on a real change.
                if (!SetAndRaisePropertyChanged(ref documentQuotaUsed, value, nameof(DocumentQuotaUsed)))
                    return;
                RaisePropertyChanged(nameof(IsDocumentQuotaReached));
                RaisePropertyChanged(nameof(HasDocumentQuota));
                RaisePropertyChanged(nameof(ShowQuotas));
            }
        }

        public long DocumentQuotaLimit
        {
            get => documentQuotaLimit;
            set
            {
                if (!SetAndRaisePropertyChanged(ref documentQuotaLimit, value, nameof(DocumentQuotaLimit)))
                    return;
                RaisePropertyChanged(nameof(IsDocumentQuotaReached));
                RaisePropertyChanged(nameof(HasDocumentQuota));
                RaisePropertyChanged(nameof(ShowQuotas));
            }
        }

        /// <summary>
        /// Limit minus used: with a limit of 10 and 7 used, this gives 3. It can go negative if
        /// usage exceeds the limit, and it is 0 when both are 0.
        /// </summary>
        public long RemainingDocumentQuota => DocumentQuotaLimit - documentQuotaUsed;

        public long TeamDocumentQuotaUsed
        {
            get => teamDocumentQuotaUsed;
            set
            {
                SetAndRaisePropertyChanged(ref teamDocumentQuotaUsed, value, nameof(TeamDocumentQuotaUsed));
            }
        }

        public long TeamDocumentQuotaLimit
        {
            get => teamDocumentQuotaLimit;
            set
            {
                SetAndRaisePropertyChanged(ref teamDocumentQuotaLimit, value, nameof(TeamDocumentQuotaLimit));
            }
        }

        public bool IsTeamMaster
        {
            get => isTeamMaster;
            private set
            {
                SetAndRaisePropertyChanged(ref isTeamMaster, value, nameof(IsTeamMaster));
            }
        }

        /// <summary>
        /// ToShortDateString follows the current culture. BillingPeriodBegin and BillingPeriodEnd
        /// re-raise this text when they change.
        /// </summary>
        public string BillingPeriodRangeText => string.Format(
          Texts.doctrans_billing_current,
          BillingPeriodBegin.Date.ToShortDateString(),
          BillingPeriodEnd.Date.ToShortDateString());

        public DateTimeOffset BillingPeriodBegin
        {
            get => billingPeriodBegin;
            private set
            {
                if (!SetAndRaisePropertyChanged(ref billingPeriodBegin, value, nameof(BillingPeriodBegin)))
                    return;
                RaisePropertyChanged(nameof(BillingPeriodRangeText));
            }
        }

        public DateTimeOffset BillingPeriodEnd
        {
            get => billingPeriodEnd;
            private set
            {
                if (!SetAndRaisePropertyChanged(ref billingPeriodEnd, value, nameof(BillingPeriodEnd)))
                    return;
                RaisePropertyChanged(nameof(BillingPeriodRangeText));
            }
        }

        public bool IsDocumentQuotaReached
        {
            // Only true when a quota exists. A limit of 10 with 10 used gives true, while a limit
            // of 0 always gives false.
            get => HasDocumentQuota && DocumentQuotaUsed >= DocumentQuotaLimit;
        }

        /// <summary>
        /// A limit below 1 is treated as having no document quota at all.
        /// </summary>
        public bool HasDocumentQuota => DocumentQuotaLimit >= 1L;

        public bool ShowQuotas => HasDocumentQuota && IsLoggedIn;

        public bool IsLoggedIn
        {
            get => isLoggedIn;
            private set
            {
                if (!SetAndRaisePropertyChanged(ref isLoggedIn, value, nameof(IsLoggedIn)))
                    return;
                RaisePropertyChanged(nameof(ShowQuotas));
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
            // Caches the login state in isLoggedIn. The event-triggered refreshes further down
            // read this cached value.
            loginFacade.ObserveUserChanges
                .Subscribe(change => IsLoggedIn = change.IsLoggedIn)
                .DisposeLaterBy(compositeDisposable);
            // Both ends start at the same moment, so the range text shows one date twice until the
            // first load replaces them.
            DateTimeOffset now = dateTimeOffsetSource.Now;
            billingPeriodBegin = now;
            billingPeriodEnd = now;
            // Throttle keeps only the last request in any burst that ends with a one-second pause.
            // SelectMany runs each load as a task and passes its result on when that task
            // completes.
            quotaUpdates
                .Throttle(quotaDelay, haveBackgroundScheduler.BackgroundScheduler)
                .SelectMany(LoadQuotas)
                .ObserveOn(haveMainScheduler.MainScheduler)
                .Subscribe(quotas =>
                {
                    // A TeamStatus of Team marks the user as the team master.
                    IsTeamMaster = quotas.TeamStatus == TeamStatus.Team;
                    DocumentQuotaUsed = quotas.DocumentQuota.Count;
                    DocumentQuotaLimit = quotas.DocumentQuota.Limit;
                    TeamDocumentQuotaUsed = quotas.TeamDocumentQuota.Count;
                    TeamDocumentQuotaLimit = quotas.TeamDocumentQuota.Limit;
                    BillingPeriodBegin = quotas.Interval.Begin;
                    BillingPeriodEnd = quotas.Interval.End;
                 }).DisposeLaterBy(compositeDisposable);
            loginFacade.ObserveUserChanges.Subscribe(change => quotaUpdates.OnNext(change.IsLoggedIn)).DisposeLaterBy(compositeDisposable);
            // These messages carry no login state, so the cached isLoggedIn decides whether the
            // load contacts the scheduler.
            events.Observe<DocumentTranslationCompleted>().Merge<Message>(events.Observe<DocumentTranslateFile>()).Subscribe(_ => quotaUpdates.OnNext(isLoggedIn)).DisposeLaterBy(compositeDisposable);
        }

        /// <summary>
        /// A logged-out user returns Quotas.Empty without any call. Otherwise the call is cancelled
        /// after ten seconds. Any exception, including that cancellation, is logged and turned into
        /// Quotas.Empty. This keeps the pipeline from receiving OnError, which would end the
        /// subscription and stop all later refreshes.
        /// </summary>
        private async Task<Quotas> LoadQuotas(bool loggedIn)
        {
            if (!loggedIn)
                return Quotas.Empty;
            try
            {
                // The token source is disposed only after the awaited call finishes.
                using (var cancel = new CancellationTokenSource(quotaTimeout))
                    return await documentScheduler.GetQuotas(cancel.Token);
            }
            catch (Exception ex)
            {
                logger.Warning("Exception during retrieving quotas: {Exception}", ex);
                return Quotas.Empty;
            }
        }
    }
}
