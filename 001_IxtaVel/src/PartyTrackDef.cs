/// <summary>
/// パーティートラック定義.
/// </summary>
public class PartyTrackDef
{
    /// <summary>
    /// イベントID. PartyTrackLaunch.SendEvent sends the value as the event number.
    /// </summary>
    public enum EVENT_ID
    {
        LEVELUP_002,
        LEVELUP_003,
        LEVELUP_004,
        LEVELUP_005,
        LEVELUP_006,
        LEVELUP_007,
        LEVELUP_008,
        LEVELUP_009,
        LEVELUP_010,
        LEVELUP_011,
        LEVELUP_012,
        LEVELUP_013,
        LEVELUP_014,
        LEVELUP_015,
        LEVELUP_016,
        LEVELUP_017,
        LEVELUP_018,
        LEVELUP_019,
        LEVELUP_020,
        PLUSPASS_NEWUSER,
        PLUSPASS_CONTINUE,
        DIFF_DOWNLOAD,
        TOKIMEKI_CHANNEL_OPEN,
    }
}
