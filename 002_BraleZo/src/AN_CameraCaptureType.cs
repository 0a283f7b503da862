/// <summary>
/// Selects whether a camera capture returns a thumbnail or a full-size photo.
/// </summary>
public enum AN_CameraCaptureType : int {
    Thumbnail = 0,
    FullSizePhoto = 1,
}
