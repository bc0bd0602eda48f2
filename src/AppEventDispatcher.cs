/*
 * Routes AppEvent objects to handlers registered under a type string. Each registration wraps the
 * typed handler in a Listener whose Call checks the event's runtime type, so a handler runs only
 * for events that are its TEvent. DispatchEvent looks up the list by evt.Type and calls each
 * wrapper in order.
 */
using System;
using System.Collections.Generic;

public class AppEventDispatcher
{
    private class Listener
    {
        /// <summary>
        /// Keeps the original delegate so RemoveEventListener can find it by equality.
        /// </summary>
        public Delegate Handler;
        public Action<AppEvent> Call;
    }

    private readonly Dictionary<string, List<Listener>> listeners = new Dictionary<string, List<Listener>>();

    public void AddEventListener<TEvent>(string type, Action<TEvent> handler) where TEvent : AppEvent
    {
        List<Listener> list;
        if (!listeners.TryGetValue(type, out list))
        {
            list = new List<Listener>();
            listeners[type] = list;
        }
        list.Add(new Listener
        {
            Handler = handler,
            Call = evt =>
            {
                if (evt is TEvent)
                {
                    handler((TEvent)evt);
                }
            }
        });
    }

    public void RemoveEventListener<TEvent>(string type, Action<TEvent> handler) where TEvent : AppEvent
    {
        List<Listener> list;
        if (listeners.TryGetValue(type, out list))
        {
            list.RemoveAll(l => l.Handler.Equals(handler));
        }
    }

    public void DispatchEvent(AppEvent evt)
    {
        List<Listener> list;
        if (listeners.TryGetValue(evt.Type, out list))
        {
            // Loops over a snapshot, so a handler can add or remove listeners during dispatch
            // without breaking the loop.
            foreach (Listener listener in list.ToArray())
            {
                listener.Call(evt);
            }
        }
    }

    public void DispatchEvent(string type)
    {
        DispatchEvent(new AppEvent(type));
    }

    public void DispatchEventWith<T>(string type, T data)
    {
        DispatchEvent(new AppEvent<T>(type, data));
    }
}
