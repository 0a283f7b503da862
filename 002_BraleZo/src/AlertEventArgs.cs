/*
 * Event data telling listeners whether an alert has just appeared; IsDisppear simply reports the
 * opposite.
 */
using System;

public class AlertEventArgs : EventArgs
{
    public AlertEventArgs(bool isAppear)
    {
        this.IsAppear = isAppear;
    }

    /** 表示中ならば真 */
    public bool IsAppear
    {
        get;
        private set;
    }

    /** 消えたならば真 */
    public bool IsDisppear
    {
        get
        {
            return !this.IsAppear;
        }
    }
}
