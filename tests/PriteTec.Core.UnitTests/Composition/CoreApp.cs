/*
 * Builds the core services over real repositories backed by a SQLite file, with recording doubles
 * for messaging, the store and the package config. Each client, repository and service is a lazily
 * created property cached in its backing field, so reading a property builds whatever it depends
 * on, in dependency order, and then returns the same instance on every later read. Tests reach any
 * service directly and share state through those single instances, e.g. the clock set on Clock is
 * the one Compliance and Realtime read. Dispose releases the database and removes the temp folder,
 * so each instance must be disposed, typically with a using declaration.
 */
using System;
using System.IO;
using IdentityModel.OidcClient.Browser;
using PriteTec.Core.Clients;
using PriteTec.Core.Repositories;
using PriteTec.Core.Repositories.DataObjects;
using PriteTec.Core.Services;
using PriteTec.Core.Services.UserPrompts;
using PriteTec.Core.Services.UserPrompts.Handlers;
using PriteTec.Core.Services.UserPrompts.Notifiers;

namespace PriteTec.Core.UnitTests.Composition
{
    /// <summary>
    /// PriteTec.Core composed as the App composition root composes it (each service built once, on first use),
    /// over a SQLite file in a fresh temp folder. The platform's parts are the small classes in Platform.cs.
    /// </summary>
    public sealed class CoreApp : IDisposable
    {
        /// <summary>
        /// A new uniquely named temp folder per instance keeps the database files of concurrently
        /// running tests apart.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("pritetec-core-").FullName;

        /// <summary>
        /// Both URLs default to loopback addresses; realtime tests pass a LocalHttp URL as authUrl
        /// instead. The browser may stay null when no test signs in interactively.
        /// </summary>
        public CoreApp(string apiUrl = "http://127.0.0.1:1/", string authUrl = "http://127.0.0.1:1", IBrowser browser = null)
        {
            Package = new TestPackageService(apiUrl, authUrl);
            Browser = browser;
            // The database path is set once here; every repository below is built over this same
            // client.
            Database = new DatabaseClient { DatabasePath = Path.Combine(_folder, "pritetecdb.sqlite") };
        }

        // Platform
        public TestPackageService Package { get; }
        public IBrowser Browser { get; }
        public RecordingMessagingService Messaging { get; } = new RecordingMessagingService();
        public TestStore Store { get; } = new TestStore();
        public IFileService Files { get; } = new FileServiceBase();

        // Clients
        public DatabaseClient Database { get; }
        /// <summary>
        /// Each ??= builds the instance only on first read and stores it in the field, so later
        /// reads return the same object.
        /// </summary>
        public IStorageClient Storage => _storage ??= new StorageClient();
        public IConnectivityClient Connectivity => _connectivity ??= new ConnectivityClient();
        public IComplianceClient ComplianceClient => _complianceClient ??= new ComplianceClient();
        public IMobileApiClient MobileApi => _mobileApi ??= new MobileApiClient();
        public INotificationClient NotificationClient => _notificationClient ??= new CrossLocalNotificationsClient();
        public IRealtimeClient RealtimeClient => _realtimeClient ??= new RealtimeClient();
        /// <summary>
        /// Receives Browser exactly as passed to the constructor, null included.
        /// </summary>
        public IIdentityClient IdentityClient => _identityClient ??= new IdentityClient(Browser);

        // Repositories
        public IRepository<AppDataDataObject> AppData => _appData ??= new LocalStorageRepository<AppDataDataObject>(Database);
        public IRepository<OutboundMessageDataObject> OutboundMessages => _outbound ??= new LocalStorageRepository<OutboundMessageDataObject>(Database);
        public IRepository<SeafarerDataObject> SeafarerData => _seafarerData ??= new LocalStorageRepository<SeafarerDataObject>(Database);
        public IRepository<TimelineDataObject> TimelineData => _timelineData ??= new LocalStorageRepository<TimelineDataObject>(Database);
        public IRepository<UserPromptDataObject> UserPromptData => _userPromptData ??= new LocalStorageRepository<UserPromptDataObject>(Database);

        // Services
        public ISettingsService Settings => _settings ??= new SettingsService(AppData);
        public IDateTimeProviderService Clock => _clock ??= new DateTimeProviderService(Settings);
        public ISeafarerService Seafarers => _seafarers ??= new SeafarerService(SeafarerData);
        public IAppCenterReporterService Reporter => _reporter ??= new AppCenterReporterService(Package, Seafarers);
        public IAnalyticsService Analytics => _analytics ??= new AnalyticsService(Reporter);
        public IAccountService Accounts => _accounts ??= new AccountService(Seafarers, Clock, Storage);
        public IRealtimeService Realtime => _realtime ??= new RealtimeService(Accounts, Package, Clock, Reporter, RealtimeClient, Connectivity, AppData, OutboundMessages);
        public IIdentityService Identity => _identity ??= new IdentityService(Accounts, Realtime, Package, Seafarers, Reporter, IdentityClient, Clock);
        public ISyncService Sync => _sync ??= new SyncService(Clock, Realtime, Package, Identity, Seafarers, Reporter, MobileApi);
        public IComplianceService Compliance => _compliance ??= new ComplianceService(Clock, Reporter, Seafarers, ComplianceClient);
        /// <summary>
        /// The inner TimelineService is built inline and not kept, so it is reachable only through
        /// the caching wrapper that other services receive.
        /// </summary>
        public ITimelineService Timelines => _timelines ??= new TimelineCacheService(
            new TimelineService(Clock, Compliance, Seafarers, Settings, Reporter, TimelineData), Sync, Seafarers, Settings, Clock);
        public INotificationService Notifications => _notifications ??= new NotificationService(Clock, Settings, Seafarers, Reporter, NotificationClient, AppData);
        public IUpdateService Updates => _updates ??= new UpdateService(Timelines, Seafarers, Clock, Messaging, Package, Reporter);
        public IActiveReportsService Reports => _reports ??= new ActiveReportsService(Package, Seafarers, Files, Clock, MobileApi, Identity);
        /// <summary>
        /// The inner UserPromptService is likewise wrapped by the cache service and not exposed.
        /// </summary>
        public IUserPromptService UserPrompts => _userPrompts ??= new UserPromptCacheService(new UserPromptService(Clock, UserPromptData), Clock);

        // User prompts
        public ISyncOverdueHandler SyncOverdue => _syncOverdue ??= new SyncOverdueHandler(new SyncOverdueNotifier(Messaging, Realtime), Realtime, Clock, UserPrompts, Analytics);
        /// <summary>
        /// Its notifier is built inline over the shared Messaging and Realtime, so raised prompts
        /// show up in Messaging's recorded alerts and pages.
        /// </summary>
        public IPendingTimesheetSignoffHandler PendingTimesheetSignoff => _pendingSignoff ??= new PendingTimesheetSignoffHandler(
            new PendingTimesheetSignoffNotifier(Messaging, Realtime), Realtime, UserPrompts, Clock, Analytics);
        /// <summary>
        /// Wires timelines, compliance and notification scheduling together over the same cached
        /// instances the tests read.
        /// </summary>
        public INotificationsHandler NotificationsHandler => _notificationsHandler ??= new NotificationsHandler(Timelines, Compliance, Notifications, Seafarers, Clock, Reporter);
        /// <summary>
        /// The notifier gets Store, so a store launch it triggers is counted on TestStore.Launches.
        /// </summary>
        public IVersionUpdateHandler VersionUpdate => _versionUpdate ??= new VersionUpdateHandler(new VersionUpdateNotifier(Messaging, Store), UserPrompts, Package, Sync, Clock, Reporter, Analytics);

        /// <summary>
        /// Deletion comes after closing, because an open SQLite connection can keep its file locked
        /// and make the recursive delete fail.
        /// </summary>
        public void Dispose()
        {
            // Closes the connection returned by the database client before its folder goes away.
            Database.Get().Close();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Backing fields for the lazy properties; a null field means the service has not been
        /// built yet.
        /// </summary>
        private IStorageClient _storage;
        private IConnectivityClient _connectivity;
        private IComplianceClient _complianceClient;
        private IMobileApiClient _mobileApi;
        private INotificationClient _notificationClient;
        private IRealtimeClient _realtimeClient;
        private IIdentityClient _identityClient;
        private IRepository<AppDataDataObject> _appData;
        private IRepository<OutboundMessageDataObject> _outbound;
        private IRepository<SeafarerDataObject> _seafarerData;
        private IRepository<TimelineDataObject> _timelineData;
        private IRepository<UserPromptDataObject> _userPromptData;
        private ISettingsService _settings;
        private IDateTimeProviderService _clock;
        private ISeafarerService _seafarers;
        private IAppCenterReporterService _reporter;
        private IAnalyticsService _analytics;
        private IAccountService _accounts;
        private IRealtimeService _realtime;
        private IIdentityService _identity;
        private ISyncService _sync;
        private IComplianceService _compliance;
        private ITimelineService _timelines;
        private INotificationService _notifications;
        private IUpdateService _updates;
        private IActiveReportsService _reports;
        private IUserPromptService _userPrompts;
        private ISyncOverdueHandler _syncOverdue;
        private IPendingTimesheetSignoffHandler _pendingSignoff;
        private INotificationsHandler _notificationsHandler;
        private IVersionUpdateHandler _versionUpdate;
    }
}
