/*
 * Declares the contracts for observable collections: an event for collection changes, an event for
 * property changes that are about to happen, the kinds of collection change, and the handler
 * delegates these events use.
 */
using System.ComponentModel;

namespace Newtonsoft.Json.ObservableSupport
{
    public delegate void AddingNewEventHandler( object sender, AddingNewEventArgs e);

    public interface INotifyCollectionChanged
    {
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }

    public interface INotifyPropertyChanging
    {
        event PropertyChangingEventHandler PropertyChanging;
    }

    public enum NotifyCollectionChangedAction
    {
        /// <summary>
        /// The actions are numbered explicitly from 0 to 4, so casting to or from int gives the
        /// same number for each action.
        /// </summary>
        Add = 0,
        Remove = 1,
        Replace = 2,
        Move = 3,
        Reset = 4
    }

    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);

    public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);
}
