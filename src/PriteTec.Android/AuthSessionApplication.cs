namespace PriteTec.Droid
{
    // Holds the one messenger that carries the sign-in redirect from AuthSessionCallbackActivity to AuthSessionBrowser.
    public static class AuthSessionApplication
    {
        /// <summary>
        /// A single static instance, so the callback activity that Android creates on its own can
        /// reach the waiting browser without holding a reference to it.
        /// </summary>
        public static AuthSessionMessenger Messenger { get; } = new AuthSessionMessenger();
    }
}
