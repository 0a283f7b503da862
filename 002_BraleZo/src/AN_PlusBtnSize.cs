/// <summary>
/// Size options for a plus button, from small to standard.
/// </summary>
public enum AN_PlusBtnSize : int {
    SIZE_SMALL = 0,
    SIZE_MEDIUM = 1,
    SIZE_TALL = 2,
    SIZE_STANDARD = 3,
}
