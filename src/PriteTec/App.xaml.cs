/*
 * Builds and holds the app's whole object graph in one static map from a requested type to a
 * function that produces an instance of it. The constructor first fills the map, with services and
 * repositories that are created once on first lookup and view models that are created anew on
 * every lookup. It then pulls the routing, settings and messaging services to set up routes,
 * record the package code and open the login page. A singleton's dependencies are located only
 * when it is first created, so the order of registrations does not matter as long as every type is
 * registered before its first lookup.
 */
using System;
using System.Collections.Generic;
using IdentityModel.OidcClient.Browser;
using PriteTec.Core.Clients;
using PriteTec.Core.Repositories;
using PriteTec.Core.Repositories.DataObjects;
using PriteTec.Core.Services;
using PriteTec.Core.Services.UserPrompts;
using PriteTec.Core.Services.UserPrompts.Handlers;
using PriteTec.Core.Services.UserPrompts.Notifiers;
using PriteTec.Core.ViewModels;
using PriteTec.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec
{
    /// <summary>
    /// The application and its composition root. The platform head registers its services
    /// (IBrowser, IPackageService, IImageProcessingService, IFileService, IDistributionPlatformService) before constructing it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Static and shared by every App instance, so LocateInstance works without a reference to
        /// the app. A later registration for the same type replaces the earlier one. Keys are the
        /// exact registered type, so a service registered under its interface can't be found by its
        /// concrete class.
        /// </summary>
        private static readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

        public App()
        {
            InitializeComponent();

            // Both registration passes must finish before the first LocateInstance below, because
            // that lookup is what triggers creation of the services and their dependencies.
            RegisterServices();
            RegisterViewModels();

            // Routes are set up before any navigation. This is the first access to
            // IRoutingService, so its Lazy creates RoutingService, which in turn creates
            // MessagingService, then AnalyticsService, then AppCenterReporterService, then
            // SeafarerService with its repository and the database client.
            LocateInstance<IRoutingService>().SetupRouting();
            // SettingsService is created here on first use, backed by the AppData repository.
            LocateInstance<ISettingsService>().SetAppPackageStatus(LocateInstance<IPackageService>().AppCode);
            // Navigation is given this App instance, and the login page is the first page shown.
            LocateInstance<IMessagingService>().NavigateToPage(this, "Login");
        }

        /// <summary>
        /// Registers a ready-made object, so every lookup returns that same object. The platform
        /// head must use it for its own services before constructing App, because the lambdas here
        /// locate those services.
        /// </summary>
        public static void RegisterInstance<T>(T instance) => _factories[typeof(T)] = () => instance;

        /// <summary>
        /// Finds the factory for exactly T, calls it and casts the result. If T was never
        /// registered, the dictionary indexer throws KeyNotFoundException; there is no fallback and
        /// no null result.
        /// </summary>
        public static T LocateInstance<T>() => (T)_factories[typeof(T)]();

        private static void RegisterSingleton<T>(Func<T> create)
        {
            // Lazy defers create until the first lookup and, in its default thread-safe mode, runs
            // it at most once even when lookups race. If create throws, Lazy caches that exception
            // and every later lookup rethrows it. A dependency cycle between singletons makes Lazy
            // throw InvalidOperationException on the recursive access.
            var instance = new Lazy<T>(create);
            _factories[typeof(T)] = () => instance.Value;
        }

        /// <summary>
        /// Calls create on every lookup, so each LocateInstance returns a new object. The view
        /// models are registered this way, so each page gets fresh state while sharing the
        /// singleton services.
        /// </summary>
        private static void RegisterFactory<T>(Func<T> create) => _factories[typeof(T)] = () => create();

        /// <summary>
        /// An instance method because the routing service captures this App. Every registration
        /// here is a singleton that is created on its first lookup.
        /// </summary>
        private void RegisterServices()
        {
            RegisterSingleton<IDatabaseClient>(() => new DatabaseClient());
            RegisterSingleton<IStorageClient>(() => new StorageClient());
            RegisterSingleton<IConnectivityClient>(() => new ConnectivityClient());
            RegisterSingleton<IComplianceClient>(() => new ComplianceClient());
            RegisterSingleton<IMobileApiClient>(() => new MobileApiClient());
            RegisterSingleton<INotificationClient>(() => new CrossLocalNotificationsClient());
            RegisterSingleton<IRealtimeClient>(() => new RealtimeClient());
            // IBrowser is not registered in this class. It must come from the platform head
            // through RegisterInstance; otherwise creating the identity client throws.
            RegisterSingleton<IIdentityClient>(() => new IdentityClient(LocateInstance<IBrowser>()));

            // Registers one repository per data object type, and all of them share the single
            // database client.
            RegisterRepository<AppDataDataObject>();
            RegisterRepository<OutboundMessageDataObject>();
            RegisterRepository<SeafarerDataObject>();
            RegisterRepository<TimelineDataObject>();
            RegisterRepository<UserPromptDataObject>();

            RegisterSingleton<ISettingsService>(() => new SettingsService(LocateInstance<IRepository<AppDataDataObject>>()));
            RegisterSingleton<IDateTimeProviderService>(() => new DateTimeProviderService(LocateInstance<ISettingsService>()));
            RegisterSingleton<ISeafarerService>(() => new SeafarerService(LocateInstance<IRepository<SeafarerDataObject>>()));
            RegisterSingleton<IAppCenterReporterService>(() => new AppCenterReporterService(LocateInstance<IPackageService>(), LocateInstance<ISeafarerService>()));
            RegisterSingleton<IAnalyticsService>(() => new AnalyticsService(LocateInstance<IAppCenterReporterService>()));
            RegisterSingleton<IAccountService>(() => new AccountService(LocateInstance<ISeafarerService>(), LocateInstance<IDateTimeProviderService>(), LocateInstance<IStorageClient>()));
            RegisterSingleton<IRealtimeService>(() => new RealtimeService(LocateInstance<IAccountService>(), LocateInstance<IPackageService>(),
                LocateInstance<IDateTimeProviderService>(), LocateInstance<IAppCenterReporterService>(), LocateInstance<IRealtimeClient>(),
                LocateInstance<IConnectivityClient>(), LocateInstance<IRepository<AppDataDataObject>>(), LocateInstance<IRepository<OutboundMessageDataObject>>()));
            RegisterSingleton<IIdentityService>(() => new IdentityService(LocateInstance<IAccountService>(), LocateInstance<IRealtimeService>(),
                LocateInstance<IPackageService>(), LocateInstance<ISeafarerService>(), LocateInstance<IAppCenterReporterService>(),
                LocateInstance<IIdentityClient>(), LocateInstance<IDateTimeProviderService>()));
            RegisterSingleton<ISyncService>(() => new SyncService(LocateInstance<IDateTimeProviderService>(), LocateInstance<IRealtimeService>(),
                LocateInstance<IPackageService>(), LocateInstance<IIdentityService>(), LocateInstance<ISeafarerService>(),
                LocateInstance<IAppCenterReporterService>(), LocateInstance<IMobileApiClient>()));
            RegisterSingleton<IComplianceService>(() => new ComplianceService(LocateInstance<IDateTimeProviderService>(),
                LocateInstance<IAppCenterReporterService>(), LocateInstance<ISeafarerService>(), LocateInstance<IComplianceClient>()));
            // Lookups of ITimelineService return TimelineCacheService. It wraps a TimelineService
            // that is built inside this lambda and never registered, so the inner instance can't
            // be located on its own.
            RegisterSingleton<ITimelineService>(() => new TimelineCacheService(
                new TimelineService(LocateInstance<IDateTimeProviderService>(), LocateInstance<IComplianceService>(), LocateInstance<ISeafarerService>(),
                    LocateInstance<ISettingsService>(), LocateInstance<IAppCenterReporterService>(), LocateInstance<IRepository<TimelineDataObject>>()),
                LocateInstance<ISyncService>(), LocateInstance<ISeafarerService>(), LocateInstance<ISettingsService>(), LocateInstance<IDateTimeProviderService>()));
            RegisterSingleton<INotificationService>(() => new NotificationService(LocateInstance<IDateTimeProviderService>(), LocateInstance<ISettingsService>(),
                LocateInstance<ISeafarerService>(), LocateInstance<IAppCenterReporterService>(), LocateInstance<INotificationClient>(),
                LocateInstance<IRepository<AppDataDataObject>>()));
            // UpdateService needs IMessagingService, which is registered further down. This works
            // because the lookup runs only when the Lazy first creates the instance, and by then
            // every registration is in place.
            RegisterSingleton<IUpdateService>(() => new UpdateService(LocateInstance<ITimelineService>(), LocateInstance<ISeafarerService>(),
                LocateInstance<IDateTimeProviderService>(), LocateInstance<IMessagingService>(), LocateInstance<IPackageService>(),
                LocateInstance<IAppCenterReporterService>()));
            RegisterSingleton<IActiveReportsService>(() => new ActiveReportsService(LocateInstance<IPackageService>(), LocateInstance<ISeafarerService>(),
                LocateInstance<IFileService>(), LocateInstance<IDateTimeProviderService>(), LocateInstance<IMobileApiClient>(), LocateInstance<IIdentityService>()));
            // The same wrapping as the timeline: the inner UserPromptService exists only inside
            // the cache service.
            RegisterSingleton<IUserPromptService>(() => new UserPromptCacheService(
                new UserPromptService(LocateInstance<IDateTimeProviderService>(), LocateInstance<IRepository<UserPromptDataObject>>()),
                LocateInstance<IDateTimeProviderService>()));

            RegisterSingleton<IMessagingService>(() => new MessagingService(LocateInstance<IAnalyticsService>()));
            // RoutingService receives this App, so the singleton is bound to the App that
            // registered it. Constructing a second App replaces this entry with a new Lazy that is
            // bound to that App.
            RegisterSingleton<IRoutingService>(() => new RoutingService(this, LocateInstance<IMessagingService>(), LocateInstance<IAppCenterReporterService>()));

            RegisterSingleton<IPendingTimesheetSignoffNotifier>(() => new PendingTimesheetSignoffNotifier(LocateInstance<IMessagingService>(), LocateInstance<IRealtimeService>()));
            RegisterSingleton<ISyncOverdueNotifier>(() => new SyncOverdueNotifier(LocateInstance<IMessagingService>(), LocateInstance<IRealtimeService>()));
            RegisterSingleton<IVersionUpdateNotifier>(() => new VersionUpdateNotifier(LocateInstance<IMessagingService>(), LocateInstance<IDistributionPlatformService>()));

            RegisterSingleton<INotificationsHandler>(() => new NotificationsHandler(LocateInstance<ITimelineService>(), LocateInstance<IComplianceService>(),
                LocateInstance<INotificationService>(), LocateInstance<ISeafarerService>(), LocateInstance<IDateTimeProviderService>(),
                LocateInstance<IAppCenterReporterService>()));
            RegisterSingleton<IPendingTimesheetSignoffHandler>(() => new PendingTimesheetSignoffHandler(LocateInstance<IPendingTimesheetSignoffNotifier>(),
                LocateInstance<IRealtimeService>(), LocateInstance<IUserPromptService>(), LocateInstance<IDateTimeProviderService>(), LocateInstance<IAnalyticsService>()));
            RegisterSingleton<ISyncOverdueHandler>(() => new SyncOverdueHandler(LocateInstance<ISyncOverdueNotifier>(), LocateInstance<IRealtimeService>(),
                LocateInstance<IDateTimeProviderService>(), LocateInstance<IUserPromptService>(), LocateInstance<IAnalyticsService>()));
            RegisterSingleton<IVersionUpdateHandler>(() => new VersionUpdateHandler(LocateInstance<IVersionUpdateNotifier>(), LocateInstance<IUserPromptService>(),
                LocateInstance<IPackageService>(), LocateInstance<ISyncService>(), LocateInstance<IDateTimeProviderService>(),
                LocateInstance<IAppCenterReporterService>(), LocateInstance<IAnalyticsService>()));
            // Aggregates the notifications handler and the three prompt handlers. The first lookup
            // of it creates all four, along with their dependencies.
            RegisterSingleton<IUserPromptHandler>(() => new UserPromptHandler(LocateInstance<INotificationsHandler>(), LocateInstance<IPendingTimesheetSignoffHandler>(),
                LocateInstance<ISyncOverdueHandler>(), LocateInstance<IVersionUpdateHandler>()));
        }

        /// <summary>
        /// T must be an IDataObject with a parameterless constructor. Each call adds a singleton
        /// LocalStorageRepository&lt;T&gt; keyed by IRepository&lt;T&gt;.
        /// </summary>
        private static void RegisterRepository<T>() where T : IDataObject, new()
            => RegisterSingleton<IRepository<T>>(() => new LocalStorageRepository<T>(LocateInstance<IDatabaseClient>()));

        /// <summary>
        /// The type argument is inferred from each lambda, so view models are keyed by their
        /// concrete class and must be located that way, as the pages do. This method is static
        /// because no view model captures this App.
        /// </summary>
        private static void RegisterViewModels()
        {
            RegisterFactory(() => new AboutViewModel(LocateInstance<IRealtimeService>(), LocateInstance<IMessagingService>(), LocateInstance<IPackageService>()));
            RegisterFactory(() => new AccountSettingsViewModel(LocateInstance<IRealtimeService>(), LocateInstance<IMessagingService>(),
                LocateInstance<ISeafarerService>(), LocateInstance<IDateTimeProviderService>(), LocateInstance<IAppCenterReporterService>()));
            RegisterFactory(() => new ChangeScheduleViewModel(LocateInstance<IMessagingService>(), LocateInstance<ISeafarerService>(),
                LocateInstance<IComplianceService>(), LocateInstance<ISettingsService>(), LocateInstance<IDateTimeProviderService>(), LocateInstance<ISyncService>()));
            RegisterFactory(() => new CopyScheduleViewModel(LocateInstance<IMessagingService>()));
            RegisterFactory(() => new CreateSegmentViewModel(LocateInstance<IMessagingService>(), LocateInstance<ISettingsService>(), LocateInstance<IAnalyticsService>()));
            RegisterFactory(() => new DashboardViewModel(LocateInstance<IRealtimeService>(), LocateInstance<IMessagingService>(), LocateInstance<ITimelineService>(),
                LocateInstance<IDateTimeProviderService>(), LocateInstance<IPackageService>(), LocateInstance<IActiveReportsService>(), LocateInstance<IFileService>(),
                LocateInstance<ISeafarerService>(), LocateInstance<IComplianceService>(), LocateInstance<IAppCenterReporterService>()));
            RegisterFactory(() => new DepartVesselViewModel(LocateInstance<IRealtimeService>(), LocateInstance<IMessagingService>(),
                LocateInstance<IDateTimeProviderService>(), LocateInstance<ISeafarerService>(), LocateInstance<IAnalyticsService>(),
                LocateInstance<ISyncService>(), LocateInstance<IAppCenterReporterService>()));
            RegisterFactory(() => new EditSegmentViewModel(LocateInstance<IMessagingService>(), LocateInstance<ISettingsService>(),
                LocateInstance<IDateTimeProviderService>(), LocateInstance<IAppCenterReporterService>(), LocateInstance<IAnalyticsService>()));
            RegisterFactory(() => new ErrorViewModel(LocateInstance<IMessagingService>()));
            RegisterFactory(() => new GetStartedViewModel(LocateInstance<IMessagingService>(), LocateInstance<IPackageService>(), LocateInstance<IAnalyticsService>()));
            RegisterFactory(() => new JoinVesselViewModel(LocateInstance<IRealtimeService>(), LocateInstance<IMessagingService>(),
                LocateInstance<IDateTimeProviderService>(), LocateInstance<ISeafarerService>(), LocateInstance<IAnalyticsService>(),
                LocateInstance<ISyncService>(), LocateInstance<IAppCenterReporterService>()));
            RegisterFactory(() => new LicenceViewModel(LocateInstance<IMessagingService>()));
            // The initializer runs inside the factory, so every lookup yields a LoginViewModel
            // with IsWhatIsNewActive set to true.
            RegisterFactory(() => new LoginViewModel(LocateInstance<IRealtimeService>(), LocateInstance<IMessagingService>(), LocateInstance<IPackageService>(),
                LocateInstance<IIdentityService>(), LocateInstance<IAccountService>(), LocateInstance<ITimelineService>(), LocateInstance<ISeafarerService>(),
                LocateInstance<ISyncService>(), LocateInstance<ISettingsService>(), LocateInstance<IDateTimeProviderService>(),
                LocateInstance<IAppCenterReporterService>(), LocateInstance<IAnalyticsService>(), LocateInstance<IVersionUpdateHandler>()) { IsWhatIsNewActive = true });
            RegisterFactory(() => new LogoutViewModel(LocateInstance<IAccountService>(), LocateInstance<IIdentityService>(), LocateInstance<ISeafarerService>(),
                LocateInstance<ITimelineService>(), LocateInstance<IRealtimeService>(), LocateInstance<IMessagingService>(),
                LocateInstance<INotificationService>(), LocateInstance<IUserPromptService>(), LocateInstance<IAnalyticsService>()));
            RegisterFactory(() => new MenuViewModel(LocateInstance<IMessagingService>(), LocateInstance<ISeafarerService>(), LocateInstance<IRealtimeService>(),
                LocateInstance<INotificationService>(), LocateInstance<IUpdateService>(), LocateInstance<IDateTimeProviderService>()));
            RegisterFactory(() => new NCDaysDetailViewModel(LocateInstance<IMessagingService>(), LocateInstance<IDateTimeProviderService>(),
                LocateInstance<ITimelineService>(), LocateInstance<ISeafarerService>()));
            RegisterFactory(() => new NCsDetailViewModel(LocateInstance<IMessagingService>(), LocateInstance<ISeafarerService>()));
            RegisterFactory(() => new SendFeedbackViewModel(LocateInstance<IMessagingService>(), LocateInstance<ISyncService>()));
            RegisterFactory(() => new SettingsViewModel(LocateInstance<IRealtimeService>(), LocateInstance<IMessagingService>(), LocateInstance<INotificationService>(),
                LocateInstance<ISettingsService>(), LocateInstance<IPackageService>(), LocateInstance<ISeafarerService>(), LocateInstance<ITimelineService>(),
                LocateInstance<ISyncService>(), LocateInstance<IDateTimeProviderService>()));
            RegisterFactory(() => new SwitchOpenSegmentViewModel(LocateInstance<IMessagingService>(), LocateInstance<ISeafarerService>(),
                LocateInstance<ISettingsService>(), LocateInstance<IDateTimeProviderService>(), LocateInstance<IAnalyticsService>()));
            RegisterFactory(() => new TimeEntryViewModel(LocateInstance<IRealtimeService>(), LocateInstance<IMessagingService>(), LocateInstance<ITimelineService>(),
                LocateInstance<ISeafarerService>(), LocateInstance<ISettingsService>(), LocateInstance<IDateTimeProviderService>(),
                LocateInstance<IComplianceService>(), LocateInstance<IAppCenterReporterService>(), LocateInstance<IAnalyticsService>()));
            RegisterFactory(() => new TimesheetDetailsViewModel(LocateInstance<IRealtimeService>(), LocateInstance<IMessagingService>(),
                LocateInstance<ISeafarerService>(), LocateInstance<ITimelineService>(), LocateInstance<ISyncService>(), LocateInstance<IActiveReportsService>(),
                LocateInstance<IDateTimeProviderService>(), LocateInstance<IAppCenterReporterService>(), LocateInstance<IUserPromptService>(),
                LocateInstance<IAnalyticsService>()));
            RegisterFactory(() => new TimesheetsViewModel(LocateInstance<IRealtimeService>(), LocateInstance<IMessagingService>(), LocateInstance<IFileService>(),
                LocateInstance<IPackageService>(), LocateInstance<IDateTimeProviderService>(), LocateInstance<ISeafarerService>()));
            // TodayViewModel receives the sync-overdue, pending-signoff and notifications handlers
            // directly. These are the same singleton instances that UserPromptHandler aggregates.
            RegisterFactory(() => new TodayViewModel(LocateInstance<IRealtimeService>(), LocateInstance<IMessagingService>(), LocateInstance<INotificationService>(),
                LocateInstance<ITimelineService>(), LocateInstance<IComplianceService>(), LocateInstance<IDateTimeProviderService>(),
                LocateInstance<ISettingsService>(), LocateInstance<ISeafarerService>(), LocateInstance<IAppCenterReporterService>(),
                LocateInstance<ISyncOverdueHandler>(), LocateInstance<IPendingTimesheetSignoffHandler>(), LocateInstance<INotificationsHandler>()));
            RegisterFactory(() => new UpcomingEventsViewModel(LocateInstance<IMessagingService>(), LocateInstance<INotificationService>()));
            RegisterFactory(() => new WatchkeeperDetailsViewModel(LocateInstance<IMessagingService>()));
            RegisterFactory(() => new WhatIsNewViewModel(LocateInstance<IMessagingService>(), LocateInstance<IPackageService>(), LocateInstance<IAnalyticsService>()));
        }
    }
}
