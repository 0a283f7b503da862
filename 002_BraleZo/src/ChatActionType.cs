/// <summary>
/// Chat action identifiers with letter-and-number names, after an UNKNOWN value.
/// </summary>
public enum ChatActionType
{
    UNKNOWN,
    G01, G02, G03, G06, G07, G08, G09,
    P01, P02, P03, P04, P05, P06, P07, P09, P10,
    N01, N02, N03, N05, N06, N07, N08, N09, N10,
    O02, O03, O05, O06, O07, O08, O09, O11
}
