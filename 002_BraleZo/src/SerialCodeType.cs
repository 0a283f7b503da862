/// <summary>
/// Serial code kinds: direct input or friend campaign, after UNKNOWN.
/// </summary>
public enum SerialCodeType
{
    UNKNOWN,
    INPUT_SERIALCODE,
    FRIEND_CAMPAIGN,
}
