/*
 * Implements IProgressView without drawing anything: Destroy and ShowAt do nothing, and Progress
 * is only stored.
 */
using System;
using pumpkin.display;

public class DummyProgressView : DisplayObject, IDestroyable, IProgressView
{
    public Action<IProgressView> onCompleteEnd { get; set; }
    
    public void Destroy() { }

    public float Progress
    {
        get
        {
            return this.progress;
        }
        set
        {
            this.progress = value;
            // Only an exact value of 1 fires onCompleteEnd, and every such set fires it again.
            if (this.progress != 1 || onCompleteEnd == null)
            {
                return;
            }
            onCompleteEnd(this);
        }
    }

    public void ShowAt(DisplayObjectContainer target_mc)
    {
    }

    private float progress;
}
