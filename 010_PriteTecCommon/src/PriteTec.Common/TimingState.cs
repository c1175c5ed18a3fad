namespace PriteTec.Common
{ 
    public enum TimingState
    {
        Watchkeeping = 1,
        UnPaid = 2
    }
}
