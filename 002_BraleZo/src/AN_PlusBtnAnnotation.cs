/// <summary>
/// Annotation styles for a plus button: none, bubble or inline.
/// </summary>
public enum AN_PlusBtnAnnotation : int {
    ANNOTATION_NONE = 0,
    ANNOTATION_BUBBLE = 1,
    ANNOTATION_INLINE = 2,
}
