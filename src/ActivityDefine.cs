namespace SydaTia.Game
{
    /// <summary>
    /// Events and panels are keyed by int, so each enum keeps to its own range.
    /// </summary>
    public enum ActivityEventID
    {
        OnAddWheelActivityItem = 10000,
    }

    public enum UIID
    {
        FullMixviewPanel = 1,
    }

    public enum WheelActUIID
    {
        ActivityPanel = 1000,
        RewardPanel,
        ExitPanel,
        PlayPanel,
        PlayRewardPanel,
        EnterPanel,
        ActivityRulePanel,
        ActivityRecordPanel,
        ActivityRedeemPanel,
        AddressPanel,
    }
}
