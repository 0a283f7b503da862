/*
 * Event arguments carrying a time value, Now, set when built and replaceable later through SetNow.
 */
using System;

public class APIClockEventArgs : EventArgs
{
    public APIClockEventArgs(double now)
    {
        Now = now;
    }

    public void SetNow(double now)
    {
        Now = now;
    }

    /// <summary>
    /// 現在時刻
    /// </summary>
    public double Now { get; private set; }
}
