/// <summary>
/// Size options for a Facebook profile image.
/// </summary>
public enum FacebookProfileImageSize
{
    large,
    normal,
    small,
    square
}
