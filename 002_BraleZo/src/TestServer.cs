/// <summary>
/// Server targets: LOCAL, then DEV1 through DEV9.
/// </summary>
public enum TestServer
{
    LOCAL,
    DEV1,
    DEV2,
    DEV3,
    DEV4,
    DEV5,
    DEV6,
    DEV7,
    DEV8,
    DEV9
}
