/*
 * Lists friends found in the current Photon rooms. ParseFriendList fills friendDict (uid to name)
 * and friendPic (uid to picture URL) from a friend query result; UpdateRoomList then scans each
 * room's HostPlayer and ClientPlayer properties, makes or reuses a FriendListItem for each name
 * found in friendDict, and destroys items whose room or player is gone. roomList and playerList
 * hold the previous scan so the next one can reuse its items. HideFriendList only deactivates
 * items; the next update reactivates the reused ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;

public class FriendList : MonoBehaviour
{
    [SerializeField]
    GameObject friendListItemObject = null;
    [SerializeField]
    UITable table = null;
    
    /// <summary>
    /// Friend uid to display name, filled by ParseHash; UpdateRoomList matches room players against
    /// its values, that is by name.
    /// </summary>
    Dictionary<string, string> friendDict = null;
    /// <summary>
    /// Friend uid to picture URL, looked up through a room's HostPlayerID or ClientPlayerID
    /// property.
    /// </summary>
    Dictionary<string, string> friendPic = null;
    /// <summary>
    /// Rooms seen by the last UpdateRoomList; only items of rooms in it can be reused.
    /// </summary>
    Dictionary<string, Room> roomList = null;
    /// <summary>
    /// Items from the last update, keyed by room name plus "HostPlayer" or "ClientPlayer", e.g. the
    /// host of room "R1" gives "R1HostPlayer".
    /// </summary>
    Dictionary<string, FriendListItem> playerList = null;

    Lobby lobby = null;

    public Dictionary<string, FriendListItem> PlayerList
    {
        get
        {
            return playerList;
        }
        set
        {
            playerList = value;
        }
    }

    public Dictionary<string, string> FriendDict
    {
        set
        {
            friendDict = value;
        }
        get
        {
            return friendDict;
        }
    }

    public Lobby Lobby
    {
        get
        {
            return lobby;
        }
        set
        {
            lobby = value;
        }
    }
    
    public void Start()
    {
        roomList = new Dictionary<string, Room>();
        playerList = new Dictionary<string, FriendListItem>();
        friendDict = new Dictionary<string, string>();
        friendPic = new Dictionary<string, string>();
        
        table.repositionNow = true;
    }

    public void UpdateRoomList()
    {
        // Both maps are rebuilt from scratch on each call; when no rooms exist they stay empty and
        // every old item is destroyed below.
        Dictionary<string, Room> newRoomList = new Dictionary<string, Room>();
        Dictionary<string, FriendListItem> newPlayerList = new Dictionary<string, FriendListItem>();
        if (Manager.PhotonNetworkManager.Rooms.Count > 0) 
        {
            Dictionary<string, Room> rooms = Manager.PhotonNetworkManager.Rooms;
            FriendListItem item = null;

            foreach (KeyValuePair<string, Room> kvp in rooms)
            {
                newRoomList.Add(kvp.Key, kvp.Value);

                // A room from the last scan may already have items for its slots; a new room
                // always gets fresh ones.
                if (roomList.ContainsKey(kvp.Key) == true)
                {
                    foreach (DictionaryEntry pProp in kvp.Value.CustomProperties)
                    {
                        if (pProp.Key.Equals("HostPlayer") || pProp.Key.Equals("ClientPlayer"))
                        {
                            if (friendDict.ContainsValue((string)pProp.Value) == true)
                            {
                                string pic = string.Empty;
                                
                                if (pProp.Key.Equals("HostPlayer"))
                                {
                                    // The picture is found by the player's ID property, not the
                                    // name, and falls back to an empty URL, which makes the item
                                    // hide its picture.
                                    pic = friendPic.ContainsKey((string)kvp.Value.CustomProperties["HostPlayerID"]) ? friendPic[(string)kvp.Value.CustomProperties["HostPlayerID"]] : string.Empty;
                                }
                                else
                                {
                                    pic = friendPic.ContainsKey((string)kvp.Value.CustomProperties["ClientPlayerID"]) ? friendPic[(string)kvp.Value.CustomProperties["ClientPlayerID"]] : string.Empty;
                                }

                                if (playerList.ContainsKey(kvp.Key + pProp.Key) == true)
                                {
                                    item = playerList[kvp.Key + pProp.Key];
                                    item.SetupItem(lobby, kvp.Value, (string)pProp.Value, pic);
                                    // Reused items are reactivated because HideFriendList may have
                                    // deactivated them.
                                    item.gameObject.SetActiveRecursively(true);
                                }
                                else
                                {
                                    GameObject obj = (GameObject)Instantiate(friendListItemObject);
                                    item = obj.GetComponent<FriendListItem>();
                                    item.SetupItem(lobby, kvp.Value, (string)pProp.Value, pic);
                                    // New items are parented under this object with scale reset to
                                    // one so they sit in the list at unit size.
                                    item.transform.parent = transform;
                                    item.transform.localScale = Vector3.one;
                                }

                                // Keys stay unique because each room name and each property key
                                // appear only once.
                                newPlayerList.Add(kvp.Key + (string)pProp.Key, item);
                            }
                        }
                    }
                }
                else
                {
                    foreach (DictionaryEntry pProp in kvp.Value.CustomProperties)
                    {
                        if (pProp.Key.Equals("HostPlayer") || pProp.Key.Equals("ClientPlayer"))
                        {
                            if (friendDict.ContainsValue((string)pProp.Value) == true)
                            {
                                string pic = string.Empty;

                                if (pProp.Key.Equals("HostPlayer"))
                                {
                                    pic = friendPic.ContainsKey((string)kvp.Value.CustomProperties["HostPlayerID"]) ? friendPic[(string)kvp.Value.CustomProperties["HostPlayerID"]] : string.Empty;
                                }
                                else
                                {
                                    pic = friendPic.ContainsKey((string)kvp.Value.CustomProperties["ClientPlayerID"]) ? friendPic[(string)kvp.Value.CustomProperties["ClientPlayerID"]] : string.Empty;
                                }

                                GameObject obj = (GameObject)Instantiate(friendListItemObject);
                                item = obj.GetComponent<FriendListItem>();
                                item.SetupItem(lobby, kvp.Value, (string)pProp.Value, pic);
                                item.transform.parent = transform;
                                item.transform.localScale = Vector3.one;
                                newPlayerList.Add(kvp.Key + (string)pProp.Key, item);
                            }
                        }
                    }
                }
            }
        }

        // Old items not carried into the new map are destroyed; reused ones survive because the
        // same instance sits in both maps.
        foreach (KeyValuePair<string, FriendListItem> kvp in playerList)
        {
            if (newPlayerList.ContainsKey(kvp.Key) == false)
            {
                Destroy(kvp.Value.gameObject);
            }
        }

        roomList = newRoomList;
        playerList = newPlayerList;

        // Asks the table to lay out again, since items may have been added or removed.
        table.repositionNow = true;
    }

    public void HideFriendList()
    {
        foreach (KeyValuePair<string, FriendListItem> kvp in playerList)
        {
            kvp.Value.gameObject.SetActiveRecursively(false);
        }
    }

    public void ParseFriendList(object result)
    {
        // The result is expected to be a dictionary whose every value is an ArrayList of
        // Hashtables, one per friend.
        if (result is System.Collections.IDictionary)
        {
            IDictionary parameters = (IDictionary)result;
            
            foreach (DictionaryEntry kvp in parameters)
            {
                Debug.Log("parse " + kvp);
                ParseArray(0, (ArrayList)kvp.Value);
            }
        }
        else
        {
            Debug.Log(name + " result partten not match");
        }

        Debug.Log("end ParseFriendList " + result);
    }

    void ParseHash(int level, Hashtable hash)
    {
        string uid = string.Empty;
        string name = string.Empty;
        string pic = string.Empty;

        foreach (DictionaryEntry item in hash)
        {
            if ((string)item.Key == "uid")
            {
                // The uid arrives as a double and becomes a string key, e.g. 1234.0 gives "1234".
                double val = (double)item.Value;
                uid = val.ToString();
            }
            else if ((string)item.Key == "name")
            {
                name = (string)item.Value;
            }
            else if ((string)item.Key == "pic_square")
            {
                pic = (string)item.Value;
            }
        }

        // A uid already present keeps its first name and picture; later duplicates are ignored.
        if (!friendDict.ContainsKey(uid))
        {
            Debug.Log("friend add " + uid + ":" + name + ":" + pic);
            friendDict.Add(uid, name);
            friendPic.Add(uid, pic);
        }
    }

    void ParseArray(int level, ArrayList list)
    {
        foreach (Hashtable hash in list)
        {
            ParseHash(level, hash);
        }
    }
}
