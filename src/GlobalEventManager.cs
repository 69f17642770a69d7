/*
 * Keeps one delegate slot per GlobalEvent value, indexed by the enum's integer value, so code
 * anywhere can subscribe handlers with zero to four parameters and fire them by event. Each slot
 * holds a single multicast delegate whose concrete Action type is fixed by the first listener
 * added. OnListenerAdding and OnListenerRemoving make every later listener match that type, and
 * each Broadcast overload casts back to the Action type its arguments imply before invoking. The
 * IEnumerator overloads do the same after yielding a sequence of Unity yield instructions and only
 * run when started as coroutines. Cleanup empties every slot except those registered through
 * MarkAsPermanent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages listeners and broadcasts events.
/// </summary>
internal static class GlobalEventManager
{
	/// <summary>
	/// Gets the number of GlobalEvents
	/// </summary>
	public static int NumberOfGlobalEvents;
	
	/// <summary>
	/// Table of global events.
	/// </summary>
	private static Delegate[] globalEvents;

	/// <summary>
	/// List of all ids of events which are permanent and should not be cleared
	/// </summary>
	public static List<int> permanentGlobalEvents = new List<int>();


	static GlobalEventManager()
	{
	    // The slot count assumes GlobalEvent values run from 0 to count minus 1, because every
	    // method indexes the array directly with the enum's integer value.
	    NumberOfGlobalEvents = Enum.GetNames(typeof(GlobalEvent)).Length;
		globalEvents = new Delegate[NumberOfGlobalEvents];
	}

	/// <summary>
	/// Touching any static member runs the static constructor first, so calling this only allocates
	/// the slot array early.
	/// </summary>
	public static void Initialize()
	{
		//Dummy method to initialize this class at wanted time
	}

	// Marks given event as permanent
	public static void MarkAsPermanent(GlobalEvent eventName)
	{
	    int eventID = (int)eventName;
	    // Duplicates are skipped so that Cleanup copies each permanent slot only once.
	    if (!permanentGlobalEvents.Contains(eventID))
		{
	        permanentGlobalEvents.Add(eventID);
		}
	}

	// Clears all listeners except those of permanent events.
	public static void Cleanup()
	{
		//Create new array
		var newGlobalEvents = new Delegate[NumberOfGlobalEvents];

		// Walk thru all permanent events and set them to new array
	    foreach (int eventID in permanentGlobalEvents)
		{
	        // Permanent slots keep their whole multicast delegate as it is; every other slot comes
	        // back null, so the next AddListener on it may set any new signature.
	        newGlobalEvents[eventID] = globalEvents[eventID];
		}

		//Set old array to new array
		globalEvents = newGlobalEvents;
	}

	public static void PrintGlobalEventTable()
	{
		Debug.Log("MESSENGER PrintGlobalEventsTable ===");
		
		Debug.Log("\n");

		// Prints each event with its delegate's runtime type; an empty slot prints as an empty
		// string after the label.
		for (var i = 0; i < globalEvents.Length; i++)
		{
			Debug.Log("Event Name: " + (GlobalEvent)i + "  ||  Delegate Type: " + globalEvents[i]);
		}

		Debug.Log("\n");
	}

	/// <summary>
	/// Called when an event handler is added to confirm the signature is the same.
	/// </summary>
	public static void OnListenerAdding(int eventID, Delegate listenerBeingAdded)
	{
		Delegate tempDelegate = globalEvents[eventID];

		// The check compares exact runtime delegate types, so Action<int> and Action<long> clash,
		// while an empty slot accepts any type. Example: after AddListener<bool>(AD_AVAILABLE, h)
		// the slot holds Action<bool>, so then adding a parameterless Action handler throws
		// ListenerException.
		if (tempDelegate != null && tempDelegate.GetType() != listenerBeingAdded.GetType())
		{
			throw new ListenerException(string.Format("Attempting to add listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being added has type {2}", (GlobalEvent) eventID, tempDelegate.GetType().Name, listenerBeingAdded.GetType().Name));
		}
	}

	/// <summary>
	/// Called when an event handler is removed to check if there are no inconsistent listeners left.
	/// </summary>
	public static void OnListenerRemoving(int eventID, Delegate listenerBeingRemoved)
	{
		Delegate tempDelegate = globalEvents[eventID];

		// Removing from an empty slot throws instead of being ignored, so each RemoveListener must
		// pair with an earlier AddListener on a slot that Cleanup has not cleared.
		if (tempDelegate == null)
		{
			throw new ListenerException(string.Format("Attempting to remove listener with for event type \"{0}\" but current listener is null.", (GlobalEvent) eventID));
		}
		if (tempDelegate.GetType() != listenerBeingRemoved.GetType())
		{
			throw new ListenerException(string.Format("Attempting to remove listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being removed has type {2}", (GlobalEvent) eventID, tempDelegate.GetType().Name, listenerBeingRemoved.GetType().Name));
		}
	}

	//No parameters
	/// <summary>
	/// Adds an event handler. Subscribes to an event.
	/// </summary>
	public static void AddListener(GlobalEvent eventName, Action handler)
	{
		int eventID = (int)eventName;
        OnListenerAdding(eventID, handler);
		// Casting a null slot gives null, and null plus the handler yields the handler itself, so
		// the first listener sets the slot's type. Adding the same handler twice stores it twice,
		// and one Broadcast then calls it twice.
		globalEvents[eventID] = (Action)globalEvents[eventID] + handler;
	}

	/// <summary>
	/// Adds an event handler with one parameter. Subscribes to an event.
	/// </summary>
	public static void AddListener<T>(GlobalEvent eventName, Action<T> handler)
	{
        int eventID = (int)eventName;
        OnListenerAdding(eventID, handler);
		globalEvents[eventID] = (Action<T>)globalEvents[eventID] + handler;
	}

	/// <summary>
	/// Adds an event handler with two parameters. Subscribes to an event.
	/// </summary>
	public static void AddListener<T, U>(GlobalEvent eventName, Action<T, U> handler)
	{
        int eventID = (int)eventName;
        OnListenerAdding(eventID, handler);
		globalEvents[eventID] = (Action<T, U>)globalEvents[eventID] + handler;
	}

	/// <summary>
	/// Adds an event handler with three parameters. Subscribes to an event.
	/// </summary>
	public static void AddListener<T, U, V>(GlobalEvent eventName, Action<T, U, V> handler)
	{
        int eventID = (int)eventName;
        OnListenerAdding(eventID, handler);
		globalEvents[eventID] = (Action<T, U, V>)globalEvents[eventID] + handler;
	}

	/// <summary>
	/// Adds an event handler with four parameters. Subscribes to an event.
	/// </summary>
	public static void AddListener<T, U, V, Z>(GlobalEvent eventName, Action<T, U, V, Z> handler)
	{
        int eventID = (int)eventName;
        OnListenerAdding(eventID, handler);
		globalEvents[eventID] = (Action<T, U, V, Z>)globalEvents[eventID] + handler;
	}

	/// <summary>
	/// Removes an event handler. Unsubscribes from an event.
	/// </summary>
	public static void RemoveListener(GlobalEvent eventName, Action handler)
	{
        int eventID = (int)eventName;
        OnListenerRemoving(eventID, handler);
		// Delegate subtraction removes the last matching occurrence. Removing the final listener
		// leaves null, which frees the slot for any signature. A handler that was never added
		// leaves the slot unchanged without error.
		globalEvents[eventID] = (Action)globalEvents[eventID] - handler;
	}

	/// <summary>
	/// Removes an event handler with one parameter. Unsubscribes from an event.
	/// </summary>
	public static void RemoveListener<T>(GlobalEvent eventName, Action<T> handler)
	{
        int eventID = (int)eventName;
        OnListenerRemoving(eventID, handler);
		globalEvents[eventID] = (Action<T>)globalEvents[eventID] - handler;
	}

	/// <summary>
	/// Removes an event handler with two parameters. Unsubscribes from an event.
	/// </summary>
	public static void RemoveListener<T, U>(GlobalEvent eventName, Action<T, U> handler)
	{
        int eventID = (int)eventName;
        OnListenerRemoving(eventID, handler);
		globalEvents[eventID] = (Action<T, U>)globalEvents[eventID] - handler;
	}

	/// <summary>
	/// Removes an event handler with three parameters. Unsubscribes from an event.
	/// </summary>
	public static void RemoveListener<T, U, V>(GlobalEvent eventName, Action<T, U, V> handler)
	{
        int eventID = (int)eventName;
        OnListenerRemoving(eventID, handler);
		globalEvents[eventID] = (Action<T, U, V>)globalEvents[eventID] - handler;
	}

	/// <summary>
	/// Removes an event handler with four parameters. Unsubscribes from an event.
	/// </summary>
	public static void RemoveListener<T, U, V, Z>(GlobalEvent eventName, Action<T, U, V, Z> handler)
	{
        int eventID = (int)eventName;
        OnListenerRemoving(eventID, handler);
		globalEvents[eventID] = (Action<T, U, V, Z>)globalEvents[eventID] - handler;
	}

	/// <summary>
	/// Every Broadcast overload uses this when the stored delegate is not exactly the Action type
	/// that the call's arguments imply.
	/// </summary>
	public static BroadcastException CreateBroadcastSignatureException(int eventID)
	{
        return new BroadcastException(string.Format("Broadcasting message for event \"{0}\" but listeners have a different signature than the broadcaster.", (GlobalEvent) eventID));
	}

	/// <summary>
	/// Broadcasts an event with no parameters.
	/// </summary>
	public static void Broadcast(GlobalEvent eventName)
	{
        int eventID = (int)eventName;
        Delegate tempDel = globalEvents[eventID];

		if (tempDel != null)
		{
		    // A null slot means there are no listeners and is skipped silently; only a slot of a
		    // different Action type throws.
		    Action broadcastEvent = tempDel as Action;

		    if (broadcastEvent != null)
		    {
		        broadcastEvent();
		    }
		    else
		    {
		        throw CreateBroadcastSignatureException(eventID);
		    }
		}
	}

	/// <summary>
	/// Broadcasts an event with one parameter.
	/// </summary>
	public static void Broadcast<T>(GlobalEvent eventName, T arg1)
	{
        int eventID = (int)eventName;
        Delegate tempDel = globalEvents[eventID];

		if (tempDel != null)
		{
            // T comes from the argument's static type, so Broadcast(e, false) looks for
            // Action<bool> and Broadcast(e, 5) looks for Action<int>. A listener typed on a base
            // class needs the type argument written out at the call.
            Action<T> broadcastEvent = tempDel as Action<T>;

            if (broadcastEvent != null)
			{
                broadcastEvent(arg1);
			}
			else
			{
                throw CreateBroadcastSignatureException(eventID);
			}
		}
	}

	/// <summary>
	/// Broadcasts an event with two parameters.
	/// </summary>
	public static void Broadcast<T, U>(GlobalEvent eventName, T arg1, U arg2)
	{
        int eventID = (int)eventName;
        Delegate tempDel = globalEvents[eventID];

		if (tempDel != null)
		{
            Action<T, U> broadcastEvent = tempDel as Action<T, U>;

            if (broadcastEvent != null)
			{
                broadcastEvent(arg1, arg2);
			}
			else
			{
                throw CreateBroadcastSignatureException(eventID);
			}
		}
	}

	/// <summary>
	/// Broadcasts an event with three parameters.
	/// </summary>
	public static void Broadcast<T, U, V>(GlobalEvent eventName, T arg1, U arg2, V arg3)
	{
        int eventID = (int)eventName;
        Delegate tempDel = globalEvents[eventID];

		if (tempDel != null)
		{
            Action<T, U, V> broadcastEvent = tempDel as Action<T, U, V>;

            if (broadcastEvent != null)
			{
                broadcastEvent(arg1, arg2, arg3);
			}
			else
			{
                throw CreateBroadcastSignatureException(eventID);
			}
		}
	}

	/// <summary>
	/// Broadcasts an event with four parameters.
	/// </summary>
	public static void Broadcast<T, U, V, Z>(GlobalEvent eventName, T arg1, U arg2, V arg3, Z arg4)
	{
        int eventID = (int)eventName;
        Delegate tempDel = globalEvents[eventID];

		if (tempDel != null)
		{
            Action<T, U, V, Z> broadcastEvent = tempDel as Action<T, U, V, Z>;

            if (broadcastEvent != null)
			{
                broadcastEvent(arg1, arg2, arg3, arg4);
			}
			else
			{
                throw CreateBroadcastSignatureException(eventID);
			}
		}
	}

    /// <summary>
    /// Broadcasts an event after specified delay.
    /// </summary>
    public static IEnumerator Broadcast(GlobalEvent eventName, YieldInstruction[] delayInstrunctions)
    {
        // Iterator bodies run only when enumerated, so nothing here happens, not even the
        // signature check, until the returned IEnumerator is passed to StartCoroutine or advanced
        // by hand.
        Debug.Log("Before yielding");
        var eventID = (int)eventName;
        // The delegate is read once, before any yield, so listeners added or removed during the
        // delay are not seen; the saved delegate is invoked afterwards even if the slot has
        // changed.
        var tempDel = globalEvents[eventID];

        if (tempDel != null)
        {
            var broadcastEvent = tempDel as Action;

            if (broadcastEvent != null)
            {
                // Instructions are yielded one after another, so their delays add up: two
                // WaitForSeconds(1f) give about two seconds, and an empty array fires on the first
                // step.
                foreach (var instruction in delayInstrunctions)
                {
                    yield return instruction;
                }

                broadcastEvent();
            }
            else
            {
                throw CreateBroadcastSignatureException(eventID);
            }
        }
    }

    /// <summary>
    /// Broadcasts an event with one parameter after specified delay.
    /// </summary>
    public static IEnumerator Broadcast<T>(GlobalEvent eventName, T arg1, YieldInstruction[] delayInstrunctions)
    {
        var eventID = (int)eventName;
        var tempDel = globalEvents[eventID];

        if (tempDel != null)
        {
            var broadcastEvent = tempDel as Action<T>;

            if (broadcastEvent != null)
            {
                foreach (var instruction in delayInstrunctions)
                {
                    yield return instruction;
                }

                // arg1 is the value passed when the coroutine was created, not a value read again
                // when the event fires.
                broadcastEvent(arg1);
            }
            else
            {
                throw CreateBroadcastSignatureException(eventID);
            }
        }
    }

    /// <summary>
    /// Broadcasts an event with two parameters after specified delay.
    /// </summary>
    public static IEnumerator Broadcast<T, U>(GlobalEvent eventName, T arg1, U arg2, YieldInstruction[] delayInstrunctions)
    {
        var eventID = (int)eventName;
        var tempDel = globalEvents[eventID];

        if (tempDel != null)
        {
            var broadcastEvent = tempDel as Action<T, U>;

            if (broadcastEvent != null)
            {
                foreach (var instruction in delayInstrunctions)
                {
                    yield return instruction;
                }

                broadcastEvent(arg1, arg2);
            }
            else
            {
                throw CreateBroadcastSignatureException(eventID);
            }
        }
    }

    /// <summary>
    /// Broadcasts an event with three parameters after specified delay.
    /// </summary>
    public static IEnumerator Broadcast<T, U, V>(GlobalEvent eventName, T arg1, U arg2, V arg3, YieldInstruction[] delayInstrunctions)
    {
        var eventID = (int)eventName;
        var tempDel = globalEvents[eventID];

        if (tempDel != null)
        {
            var broadcastEvent = tempDel as Action<T, U, V>;

            if (broadcastEvent != null)
            {
                foreach (var instruction in delayInstrunctions)
                {
                    yield return instruction;
                }

                broadcastEvent(arg1, arg2, arg3);
            }
            else
            {
                throw CreateBroadcastSignatureException(eventID);
            }
        }
    }

    /// <summary>
    /// Broadcasts an event with four parameters after specified delay.
    /// </summary>
    public static IEnumerator Broadcast<T, U, V, Z>(GlobalEvent eventName, T arg1, U arg2, V arg3, Z arg4, YieldInstruction[] delayInstrunctions)
    {
        var eventID = (int)eventName;
        var tempDel = globalEvents[eventID];

        if (tempDel != null)
        {
            var broadcastEvent = tempDel as Action<T, U, V, Z>;

            if (broadcastEvent != null)
            {
                foreach (var instruction in delayInstrunctions)
                {
                    yield return instruction;
                }

                broadcastEvent(arg1, arg2, arg3, arg4);
            }
            else
            {
                throw CreateBroadcastSignatureException(eventID);
            }
        }
    }


	// This exception is thrown when a listener with an inconsistent signature is added or removed
	public class ListenerException : Exception
	{
		/// <summary>
		/// Both exception types carry only the message built by the callers above, which names the
		/// event and the delegate types that clash.
		/// </summary>
		public ListenerException(string msg)
			: base(msg)
		{}
	}

	// This exception is thrown when trying to send a message with the wrong signature
	public class BroadcastException : Exception
	{
		public BroadcastException(string msg)
			: base(msg)
		{}
	}
}
