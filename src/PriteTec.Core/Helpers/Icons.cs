namespace PriteTec.Core.Helpers
{
    public static class Icons
    {
        public static class AccountSettings
        {
            public const string Logout = "\uf52b";
            public const string AdvancedSettings = "\uf1de";
        }

        /// <summary>
        /// WatchkeeperDetailsValidated and WatchkeeperDetailsNotValidated use the same characters
        /// as Compliance.Compliant and Compliance.NonCompliant.
        /// </summary>
        public static class ChangeSchedulePage
        {
            public const string Watchkeeper = "\uf21a";
            public const string Add = "\uf055";
            public const string Copy = "\uf0c5";
            public const string WatchkeeperDetailsValidated = "\uf00c";
            public const string WatchkeeperDetailsNotValidated = "\uf06a";
        }

        /// <summary>
        /// These three characters also appear as DashboardPage's two alert signs, and
        /// NonCompliantButResting matches ListControlItem.Alert and Menu.GoOnline.
        /// </summary>
        public static class Compliance
        {
            public const string Compliant = "\uf00C";
            public const string NonCompliant = "\uf06A";
            public const string NonCompliantButResting = "\uF071";
        }

        /// <summary>
        /// The same Copy character appears in ChangeSchedulePage and TimeEntryPage.
        /// </summary>
        public static class CopySchedulePage
        {
            public const string Copy = "\uf0c5";
        }

        public static class DashboardPage
        {
            public const string NoNCsAlertSign = "\uF00C";
            public const string NCsAlertSign = "\uF06A";
        }

        public static class ListControlItem
        {
            public const string Alert = "\uF071";
            public const string Navigate = "\uF054";
            public const string UserSettings = "\uF2BD";
            public const string AwaitingMaster = "\uf017";
        }

        /// <summary>
        /// Today matches ListControlItem.AwaitingMaster and UserManualPage.Today, and Dashboard
        /// matches UserManualPage.Dashboard. TimeEntry and Timesheets use different characters here
        /// than in UserManualPage.
        /// </summary>
        public static class Menu
        {
            public const string Today = "\uF017";
            public const string Dashboard = "\uF080";
            public const string TimeEntry = "\uF02D";
            public const string Timesheets = "\uF56D";
            public const string Settings = "\uF013";
            public const string Help = "\uF059";
            public const string About = "\uf05a";
            public const string DepartVessel = "\uf2f5";
            public const string JoinVessel = "\uf2f6";
            public const string AccountSettings = "\uf509";
            public const string GoOnline = "\uf071";
        }

        public static class TimeEntryPage
        {
            public const string Add = "\uf055";
            public const string Copy = "\uF0C5";
        }

        public static class UserManualPage
        {
            public const string Today = "\uf017";
            public const string Dashboard = "\uf080";
            public const string TimeEntry = "\uf073";
            public const string Timesheets = "\uf15c";
        }
    }
}
