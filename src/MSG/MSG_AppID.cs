namespace CLR.MSG
{
    /// <summary>
    /// The competition the controller runs, sent in the robot's 0x82 message.
    /// </summary>
    public enum MSG_AppID
    {
        KS2 = 0,
        RSU = 1,
        DCU = 2,
        DSU = 3,
        KCU = 4,
        KSU = 5
    }
}
