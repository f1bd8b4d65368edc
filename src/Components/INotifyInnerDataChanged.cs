/*
 * Contract for objects that raise an event when their inner data changes.
 */
using System;

namespace SharpF2.Components
{
    public interface INotifyInnerDataChanged
    {
        event EventHandler InnerDataChanged;
    }
}
