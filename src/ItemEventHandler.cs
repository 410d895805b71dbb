/*
 * Item event callback taking the event kind, a sender and a Hashtable of arguments.
 */
using System.Collections;

public delegate void ItemEventHandler(GameEventType eventType, object sender, Hashtable args);
