/*
 * Keeps the list of glossaries that a logged-in, active user can choose for document translation,
 * and tracks which one is selected. A load runs at construction, whenever the document translation
 * tab is selected, and whenever the main window becomes visible and active while that tab is
 * shown; each load clears the list, fetches termbases through the glossary requester and wraps
 * them in view models. The chosen glossary's termbase id is written to user preferences through
 * SavedGlossary, and after each load that stored id is matched back to one of the new view models.
 * Logging out clears the list and the selection. Every subscription is held in one composite
 * disposable that Dispose releases.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DeepL.Models.Account;
using DeepL.Models.Glossary;
using DeepL.Models.OptionsHandling;
using DeepL.Models.Statistics.Domain;
using DeepL.Utilities;
using DeepL.Utilities.Events;
using DeepL.Utilities.Extensions;
using DeepL.Utilities.Logging;
using DeepL.Utilities.Scheduling;
using DeepL.ViewModels.Dialogs.Display;
using DeepL.ViewModels.Helper;
using DeepL.ViewModels.MainWindow;

namespace DeepL.ViewModels.DocumentTranslation.Glossary
{
    internal class GlossariesViewModel : ViewModelBase, IDisposable, IGlossariesViewModel, INotifyPropertyChanged
    {
        private readonly ILogger logger;
        private readonly ILoginFacade loginFacade;
        private readonly IGlossaryRequester glossaryRequester;
        private readonly Func<Termbase, GlossaryViewModel> glossaryViewModelFactory;
        private readonly IUserPreferencesHandling userPreferencesHandling;
        private readonly IEventPublisher eventPublisher;
        public ReadOnlyObservableCollection<GlossaryViewModel> PossibleGlossaries { get; }
        /// <summary>
        /// Computed from the backing collection rather than stored, so its change notification
        /// comes from the collection-change subscription in the constructor.
        /// </summary>
        public bool HasGlossaries => allGlossaries.Any();
        private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();
        private readonly RangeObservableCollection<GlossaryViewModel> allGlossaries = new RangeObservableCollection<GlossaryViewModel>();

        /// <summary>
        /// Throttles reloads: once a load has started without error, further triggers within 5
        /// seconds are skipped.
        /// </summary>
        private static readonly TimeSpan minLoadingInterval = TimeSpan.FromSeconds(5);

        private GlossaryViewModel selectedGlossary;
        private bool isGlossaryPopupOpen;
        /// <summary>
        /// Set on every close, so that an open request arriving shortly afterwards can be
        /// recognised and dropped.
        /// </summary>
        private DateTimeOffset? lastGlossaryPopupCloseTimestamp;
        private bool isLoadingGlossaries;
        private bool isGlossaryLoadingError;
        private GlossaryViewModel savedGlossary;
        /// <summary>
        /// Stamped when a load starts, not when it ends, so the throttle interval is measured from
        /// the start of the last attempt.
        /// </summary>
        private DateTime? lastLoadingTimestamp;

        public bool IsLoadingGlossaries
        {
            get => isLoadingGlossaries;
            private set => SetAndRaisePropertyChanged(ref isLoadingGlossaries, value);
        }

        public bool IsGlossaryLoadingError
        {
            get => isGlossaryLoadingError;
            private set => SetAndRaisePropertyChanged(ref isGlossaryLoadingError, value);
        }

        public GlossaryViewModel SavedGlossary
        {
            get => savedGlossary;
            set
            {
                // The preference is written only when the reference actually changes; a null value
                // stores a null id and so clears the remembered glossary.
                if (SetAndRaisePropertyChanged(ref savedGlossary, value))
                {
                    userPreferencesHandling.DocTransLastGlossary = value?.TermbaseId;
                }
            }
        }

        public GlossaryViewModel SelectedGlossary
        {
            get => selectedGlossary;
            set
            {
                // The two derived flags are raised here because they have no backing fields.
                // Copying the value into SavedGlossary makes every user selection persist to
                // preferences.
                if (SetAndRaisePropertyChanged(ref selectedGlossary, value))
                {
                    RaisePropertyChanged(nameof(IsGlossarySelected));
                    RaisePropertyChanged(nameof(IsNoGlossarySelected));
                    SavedGlossary = value;
                }
            }
        }
        public bool IsGlossarySelected => SelectedGlossary != null;
        public bool IsNoGlossarySelected => SelectedGlossary == null;

        public bool IsGlossaryPopupOpen
        {
            get => isGlossaryPopupOpen;
            set
            {
                // A close is always applied and its time recorded. An open request within
                // Constants.PopupCloseGraceTime of the last close returns early, so the popup
                // stays closed. For example, a close at time t followed by an open at t plus half
                // the grace time is ignored.
                if (!value)
                {
                    lastGlossaryPopupCloseTimestamp = DateTimeOffset.Now;
                }
                if (value && lastGlossaryPopupCloseTimestamp.HasValue && DateTimeOffset.Now - lastGlossaryPopupCloseTimestamp <= Constants.PopupCloseGraceTime)
                {
                    return;
                }
                SetAndRaisePropertyChanged(ref isGlossaryPopupOpen, value);
            }
        }

        public ICommand TryDeepLProForGlossaryCommand { get; }
        public ICommand OpenGlossaryPopupMenuCommand { get; }
        public ICommand GlossaryItemClickCommand { get; }
        private static readonly string callToActionGlossary = "glossary-docTrans";

        public GlossariesViewModel(ILoginFacade loginFacade,
                                   IHaveMainScheduler haveMainScheduler,
                                   IGlossaryRequester glossaryRequester,
                                   IUserPreferencesHandling userPreferencesHandling,
                                   Func<Termbase, GlossaryViewModel> glossaryViewModelFactory,
                                   IMainWindowStateViewModel mainWindowStateViewModel,
                                   IEventPublisher events,
                                   IDisplayExternalSites displayExternalSites,
                                   ILogger logger)
        {
            this.logger = logger;
            this.loginFacade = loginFacade;
            this.glossaryRequester = glossaryRequester;
            this.glossaryViewModelFactory = glossaryViewModelFactory;
            this.userPreferencesHandling = userPreferencesHandling;
            eventPublisher = events;
            // A read-only live view over allGlossaries, so callers see adds and clears but cannot
            // change the list.
            PossibleGlossaries = new ReadOnlyObservableCollection<GlossaryViewModel>(allGlossaries);
            TryDeepLProForGlossaryCommand = new SimpleCommand(() =>
            {
                IsGlossaryPopupOpen = false;
                displayExternalSites.ShowProSite(callToActionGlossary);
            });
            GlossaryItemClickCommand = new SimpleCommand(() =>
            {
                eventPublisher.Publish(new DocTransGlossaryStatistic(DocTransGlossaryStatistic.Kind.GlossarySelected));
            });
            OpenGlossaryPopupMenuCommand = new SimpleCommand(OpenGlossaryPopupMenu);
            // Any add, remove or clear re-raises HasGlossaries on the main scheduler.
            PossibleGlossaries
                .ObserveCollectionChanges()
                .ObserveOn(haveMainScheduler.MainScheduler)
                .Subscribe(_ => RaisePropertyChanged(nameof(HasGlossaries)))
                .DisposeLaterBy(compositeDisposable);

            // When the user logs out, the list is emptied. Setting SelectedGlossary to null also
            // sets SavedGlossary to null, so a stored glossary id is cleared from preferences.
            loginFacade.ObserveUserChanges
                       .ObserveOn(haveMainScheduler.MainScheduler)
                       .Subscribe(change =>
                       {
                           if (!change.IsLoggedIn)
                           {
                               allGlossaries.Clear();
                               SelectedGlossary = null;
                           }
                       })
                       .DisposeLaterBy(compositeDisposable);

            // Each switch to the document translation tab asks for a load; LoadGlossariesAsync
            // decides whether one actually runs.
            mainWindowStateViewModel.ObserveProperty(nameof(mainWindowStateViewModel.SelectedTab))
                                    .Where(_ => mainWindowStateViewModel.SelectedTab == MainWindowTab.DocumentTranslation)
                                    .Subscribe(_ => StartLoadingGlossaries())
                                    .DisposeLaterBy(compositeDisposable);
            // Fires on changes to either IsVisible or IsActive, but only loads when both are true
            // and the document translation tab is the selected one.
            mainWindowStateViewModel.ObserveProperty(nameof(mainWindowStateViewModel.IsVisible),
                                                     nameof(mainWindowStateViewModel.IsActive))
                                    .Where(_ => mainWindowStateViewModel is { IsVisible: true, IsActive: true })
                                    .Where(_ => mainWindowStateViewModel.SelectedTab == MainWindowTab.DocumentTranslation)
                                    .Subscribe(_ => StartLoadingGlossaries())
                                    .DisposeLaterBy(compositeDisposable);

            // A new SavedGlossary becomes the selection only when nothing is selected or the
            // selected item has the same termbase id. After a reload, this swaps the old instance
            // for the new one and leaves a different selection in place. Setting SelectedGlossary
            // writes the same reference back to SavedGlossary, which is then unchanged, so the
            // cycle stops.
            this.ObserveProperty(nameof(SavedGlossary))
                .ObserveOn(haveMainScheduler.MainScheduler)
                .Subscribe(_ =>
                {
                    if (SelectedGlossary == null || Equals(SelectedGlossary.TermbaseId, SavedGlossary?.TermbaseId))
                    {
                        SelectedGlossary = SavedGlossary;
                    }
                })
                .DisposeLaterBy(compositeDisposable);
            // Initial load, subject to the same login check and guards as later triggers.
            StartLoadingGlossaries();
        }

        private void OpenGlossaryPopupMenu()
        {
            IsGlossaryPopupOpen = true;
            eventPublisher.Publish(new DocTransGlossaryStatistic(DocTransGlossaryStatistic.Kind.GlossaryOpened));
        }

        private void StartLoadingGlossaries()
        {
            // Started without awaiting; HandleException observes any fault of the returned task.
            LoadGlossariesAsync().HandleException();
        }

        private async Task LoadGlossariesAsync()
        {
            // With no usable account the list is emptied, but the selection and loading flags are
            // left untouched.
            if (!loginFacade.CurrentUser.IsLoggedIn || !loginFacade.CurrentUser.IsActive)
            {
                allGlossaries.Clear();
                return;
            }
            // Only one load runs at a time; triggers that arrive during a load are dropped rather
            // than queued.
            if (IsLoadingGlossaries)
            {
                return;
            }
            // Example: a load starts at 10:00:00, a tab switch at 10:00:03 is skipped, and one at
            // 10:00:06 reloads. After a failed load the interval is ignored, so the next trigger
            // retries at once.
            if (!IsGlossaryLoadingError && lastLoadingTimestamp.HasValue && DateTime.Now - lastLoadingTimestamp < minLoadingInterval)
            {
                return;
            }
            // The flags and timestamp are set before the first await, so a trigger re-entering
            // during the fetch already sees IsLoadingGlossaries.
            IsLoadingGlossaries = true;
            IsGlossaryLoadingError = false;
            lastLoadingTimestamp = DateTime.Now;
            try
            {
                // The list stays empty while the request is in flight, and also stays empty if the
                // request fails.
                allGlossaries.Clear();
                // The id is read before the await, so matching uses the preference as it was when
                // this load began.
                var savedGlossaryId = userPreferencesHandling.DocTransLastGlossary;
                // ConfigureAwait(true) resumes on the captured context, so the collection and
                // properties below are updated there. Results are sorted by Title.
                var glossaryViewModels = (await glossaryRequester.GetTermbases().ConfigureAwait(true))
                                          .Select(glossaryViewModelFactory)
                                          .OrderBy(vm => vm.Title)
                                          .ToList();
                allGlossaries.AddRange(glossaryViewModels);
                // If no termbase matches the stored id, SavedGlossary becomes null; if it held a
                // glossary before, the stored preference is cleared too.
                SavedGlossary = glossaryViewModels.FirstOrDefault(glossaryViewModel => Equals(savedGlossaryId,
                                                                                              glossaryViewModel.TermbaseId));
            }
            catch (Exception ex)
            {
                // The error flag also lets the next trigger bypass the reload interval.
                IsGlossaryLoadingError = true;
                logger.Warning("Exception during loading glossaries: {Exception}", ex);
            }
            finally
            {
                // Reset on both success and failure, so later triggers are never blocked
                // permanently.
                IsLoadingGlossaries = false;
            }
        }

        public void Dispose()
        {
            compositeDisposable.Dispose();
        }
    }
}
