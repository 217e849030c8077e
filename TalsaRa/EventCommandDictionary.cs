/*
 * Reading a missing EventType stores and returns a new empty list, so callers can add commands
 * without checking for the key.
 */
using System.Collections.Generic;

namespace TalsaRa
{
	public sealed class EventCommandDictionary: Dictionary<EventType, List<Command>>
	{
		public new List<Command> this[EventType type]
		{
			get
			{
				if (!ContainsKey(type))
				{
					base[type] = new List<Command>();
				}
				
				return base[type];
			}
			set
			{
				base[type] = value;
			}
		}
	}
}
