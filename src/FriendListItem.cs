/*
 * Fills one friend row: sets the player's name, puts the join button into a join or a disabled
 * state from the room's fullness and AllowJoins property, and loads the friend's picture from a
 * URL in a coroutine into a material the item owns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;

public class FriendListItem : MonoBehaviour
{
    [SerializeField]
    UILabel playerName = null;
    [SerializeField]
    UITexture profilePicture = null;
    [SerializeField]
    JoinButton button = null;
    
    Lobby lobby = null;
    Material mMat;
    Texture2D mTex;

    public void SetupItem(Lobby lobby, Room room, string playerName, string picURL)
    {
        this.lobby = lobby;
        this.playerName.text = playerName;
        
        // A room without the AllowJoins property is treated as closed.
        bool allowJoin = false;
        if (room.CustomProperties["AllowJoins"] != null)
        {
            allowJoin = (bool)room.CustomProperties["AllowJoins"];
        }
        if (room.PlayerCount == room.MaxPlayers || !allowJoin)
        {
            // A null room name puts the button into its disabled "Playing" state.
            button.SetupButton(lobby, null);
        }
        else
        {
            button.SetupButton(lobby, room.Name);
        }

        if (picURL != null && picURL != string.Empty)
        {
            profilePicture.enabled = true;
            StartCoroutine(LoadTexture(picURL));
        }
        else
        {
            profilePicture.enabled = false;
        }
    }
    IEnumerator LoadTexture(string playerPic)
    {
	    var www  = new WWW(playerPic);
	    yield return www;
	    // A reused item replaces the picture of its last refresh.
	    if (mTex != null)
	        Destroy(mTex);
	    mTex = www.texture;
        if (mTex != null)
        {
            // Creates its own material once rather than editing the shared one, so each item shows
            // its own picture.
            if (profilePicture.material == null)
            {
                mMat = new Material(Shader.Find("Unlit/Transparent Colored"));

            }
            else if (profilePicture.material != mMat)
            {
                // When another material is assigned, a copy of it becomes this item's own, keeping
                // its settings.
                mMat = new Material(profilePicture.material);
            }
            profilePicture.material = mMat;
            mMat.mainTexture = mTex;

            // Resizes the widget to the loaded texture's pixel size.
            profilePicture.MakePixelPerfect();

        }
        www.Dispose();
    }

}
