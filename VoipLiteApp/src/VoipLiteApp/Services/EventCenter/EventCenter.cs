/*
 * Keeps a process-wide table of subscribers on top of MessageManager. A single instance is created
 * lazily, registers itself for EventCenterMessage, and for each incoming message calls the
 * handlers filed under that message's Type. Register and Unregister are static, take a shared
 * lock, and add or remove a recipient-to-handler entry in a per-event-type table. The instance and
 * its MessageManager registration appear on the first Register call. Handlers filed under
 * EventMessageType.All receive only messages whose Type is All, because dispatch looks up only the
 * message's own type.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging;

namespace VoipLiteApp.Services.EventCenter
{
    public class EventCenter
    {
        /// <summary>
        /// Created by the first Register call and never cleared; before that, Unregister returns
        /// without doing anything.
        /// </summary>
        private static EventCenter _instance = null;
        private static readonly object _eventCenterLock = new ();

        private readonly Dictionary<EventMessageType, Dictionary<object, MessageHandler<object, EventCenterMessage>>> _subcriberList;

        private EventCenter()
        {
            _subcriberList = new Dictionary<EventMessageType, Dictionary<object, MessageHandler<object, EventCenterMessage>>>();
            Dictionary<object, MessageHandler<object, EventCenterMessage>> subcrilberForAllEvent = new Dictionary<object, MessageHandler<object, EventCenterMessage>>();
            _subcriberList.Add(EventMessageType.All, subcrilberForAllEvent);
            MessageManager.Register<EventCenterMessage>(this, HandleMessage);
        }

        public static void Register(object recipient, MessageHandler<object, EventCenterMessage> handler, EventMessageType eventType = EventMessageType.All)
        {
            lock (_eventCenterLock)
            {
                if (_instance == null)
                {
                    _instance = new EventCenter();
                }

                // A missing event type gets a new inner table, and later recipients for the same
                // type join that existing table.
                _instance._subcriberList.TryGetValue(eventType, out var value);
                if (value == null)
                {
                    value = new Dictionary<object, MessageHandler<object, EventCenterMessage>>();
                    _instance._subcriberList.Add(eventType, value);
                }

                // Dictionary.Add throws ArgumentException if this recipient is already registered
                // for this event type.
                value.Add(recipient, handler);
            }
        }

        public static void Unregister(object recipient, EventMessageType eventType = EventMessageType.All)
        {
            lock (_eventCenterLock)
            {
                if (_instance == null)
                {
                    return;
                }

                _instance._subcriberList.TryGetValue(eventType, out var value);
                if (value == null)
                {
                    return;
                }

                value.Remove(recipient);
            }
        }

        /// <summary>
        /// Ignores the recipient passed in and calls each handler with the recipient object it was
        /// registered under.
        /// </summary>
        private void HandleMessage(object recipient, EventCenterMessage message)
        {
            _subcriberList.TryGetValue(message.Type, out var value);
            if (value == null)
            {
                return;
            }

            foreach (var eachSubcriber  in value)
            {
                eachSubcriber.Value(eachSubcriber.Key, message);
            }
        }
    }
}
