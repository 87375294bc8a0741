using System;
using System.Collections.Generic;

namespace Valbeto.Evolution.Components
{
	public class EventBus
	{
		private readonly Dictionary<string, List<Action<object>>> _handlers = new Dictionary<string, List<Action<object>>>();

		public void Subscribe(string eventName, Action<object> handler)
		{
			lock (_handlers)
			{
				List<Action<object>> handlers;
				if (!_handlers.TryGetValue(eventName, out handlers))
				{
					_handlers[eventName] = handlers = new List<Action<object>>();
				}
				handlers.Add(handler);
			}
		}

		/// <summary>
		/// Calls each handler of the event in the order they subscribed; a handler's exception
		/// reaches the publisher.
		/// </summary>
		public void Publish(string eventName, object data)
		{
			Action<object>[] handlers;
			lock (_handlers)
			{
				List<Action<object>> subscribed;
				if (!_handlers.TryGetValue(eventName, out subscribed))
				{
					return;
				}
				handlers = subscribed.ToArray();
			}
			foreach (var handler in handlers)
			{
				handler(data);
			}
		}
	}
}
