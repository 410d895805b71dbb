/*
 * Shows popups by cloning a prefab registered for each popup type under a scene object named
 * PopupRoot, and tracks the open ones by ticket. Awake and OnEnable rebuild the prefab table from
 * the root's preload list, and AddPopController can add more. Each ShowPopup clones one prefab,
 * stacks it in front of the previous popup, and records its ticket both in a lookup dictionary and
 * in a list kept in show order. HidePopup and its wrappers remove tickets from both. isPopping
 * blocks new popups from the moment one is shown until OnPopupShowFinished or OnPopupHideFinished
 * clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupManager : MonoBehaviour 
{
	public const string KEY_POPUP_TYPE = "PopupType";
	public const string POPUP_RESOURCE_PATH = "Popup/";
	public const string POPUP_ROOT_NAME = "PopupRoot";
	
    /// <summary>
    /// Prefabs keyed by integer popup type, one prefab per type.
    /// </summary>
    private Dictionary<int, PopupController> popupPrefabs;
    /// <summary>
    /// Open popup instances keyed by ticket. popupListSequence holds the same tickets in show
    /// order, so both must change together.
    /// </summary>
    private Dictionary<int, PopupController> popupSequence;
    private List<int> popupListSequence;
    private GameObject popupRoot;
    private PopupRoot popupMono;
    /// <summary>
    /// Set by ShowPopup and cleared by a show- or hide-finished callback. While it is set,
    /// ShowPopup returns null and IsShowing reports false.
    /// </summary>
    private bool isPopping;
    
	public bool IsShowing 
	{
		get 
		{
			return popupListSequence.Count > 0 && !isPopping;
		}
	}
	
	public int NumOfPopupOnTop ()
	{
		return popupSequence.Count;
	}
    
    void Awake()
    {
		Debug.Log( "PopupManager Awake" );
        popupPrefabs = new Dictionary<int, PopupController>();
        popupSequence = new Dictionary<int, PopupController>();
        popupListSequence = new List<int>();
		popupRoot = GameObject.Find(POPUP_ROOT_NAME);
        if(popupRoot == null)
			return;
        popupMono = popupRoot.GetComponent<PopupRoot>();
        // Dictionary.Add throws if two preloaded controllers report the same popup type.
        foreach(PopupController pc in popupMono.preloadPopupList)
        {	
            popupPrefabs.Add((int)pc.GetPopupType(), pc);
        }
    }
    
    void OnEnable ()
    {
		Debug.Log( "PopupManager OnEnable - " + Application.loadedLevelName );
		// The root is looked up again on every enable, so a scene without PopupRoot leaves the
		// manager with no prefabs and ShowPopup returns null.
		popupRoot = GameObject.Find(POPUP_ROOT_NAME);
		try 
		{
			popupSequence.Clear();
		}
		catch(System.Exception)
		{
			Debug.Log( "Exception on clear popupSequence" );
		}
		
		try 
		{
        	popupListSequence.Clear();
		}
		catch(System.Exception)
		{
			Debug.Log( "Exception on clear popupSequence" );
		}
        // if no popup root existed
        if ( popupRoot == null )
		{
			if(popupPrefabs != null)
				popupPrefabs.Clear();
            return;
		}
        popupMono = popupRoot.GetComponent<PopupRoot>();
        if(popupPrefabs != null)
		{
			popupPrefabs.Clear();
		}
		else
        	popupPrefabs = new Dictionary<int, PopupController>();
        foreach(PopupController pc in popupMono.preloadPopupList)
        {	
            popupPrefabs.Add((int)pc.GetPopupType(), pc);
        }
        
        // Resets isPopping so that a popup left unfinished at disable time cannot block ShowPopup
        // after re-enable.
        isPopping = false;
    }
    
	public void AddPopController(PopupController pc)
	{
		if(popupPrefabs == null)
			popupPrefabs = new Dictionary<int, PopupController>();
		
		// Duplicates are ignored, so the first controller registered for a type is kept.
		if(!popupPrefabs.ContainsKey((int)pc.GetPopupType()))
		{
			popupPrefabs.Add((int)pc.GetPopupType(), pc);
		}
				
		Debug.Log( name + " - AddPopController" );
	}
	
    public PopupController ShowPopup(PopupController.PopupHandler pReceiver, Definition pDef)
    {
		//if this manager disable then return
		Debug.Log( "Show Popup!!!");
		if(!enabled || isPopping)
		{
			Debug.Log( "ShowPopup - return null");
			return null;
		}
		
		// The definition key must be the popup type's integer as text, such as "7". int.Parse
		// throws on anything else.
		PopupType aPopupType = (PopupType)(int)System.Enum.ToObject(typeof(PopupType), int.Parse(pDef.Key));
		// The ticket is taken before the prefab check, but nothing is stored when the type has no
		// prefab.
		int ticket = GetNewTicket(aPopupType);
		if (popupPrefabs.ContainsKey((int)aPopupType))
        {
            isPopping = true;
            // The clone is parented under the root, set up, given its ticket and positioned before
            // Show is called.
            PopupController pc = (PopupController)Instantiate( popupPrefabs[((int)aPopupType)] );
            pc.transform.parent = popupRoot.transform;
			pc.SetupPopUp(pReceiver, pDef);
            pc.showTicket = ticket;
			// Depth uses the same GetLastPopupZ value as the ticket's low digits, so each new
			// popup sits 10 units further along negative z than the last. The third popup in the
			// stack gets z = -20.
			pc.transform.localPosition = new Vector3(0,0, 0 - GetLastPopupZ() * 10);
            pc.Show();
            popupSequence.Add(ticket, pc);
            popupListSequence.Add(ticket);
            return pc;
        }
		Debug.Log( "ShowPopup - return null");
        return null;
    }
    
    /// <summary>
    /// Same flow as the definition overload, except that the type is passed in directly and setup
    /// also receives a Configuration.
    /// </summary>
    public PopupController ShowPopup(PopupType pType, PopupController.PopupHandler receiver, Configuration config, Definition def)
    {
		//if this manager disable then return
		if(!enabled || isPopping)
		{
			return null;
		}
		
		int ticket = GetNewTicket( pType );
        if(popupPrefabs.ContainsKey((int)pType))
        {
            isPopping = true;
            PopupController pc = (PopupController)Instantiate( popupPrefabs[(int)pType] );
            pc.transform.parent = popupRoot.transform;
            pc.SetupPopUp(receiver, config, def);
            pc.showTicket = ticket;
            
            pc.transform.localPosition = new Vector3(0,0, 0 - GetLastPopupZ() * 10 );
            pc.Show();
            popupSequence.Add(ticket, pc);
            popupListSequence.Add(ticket);
            return pc;
        }
		return null;
    }
    
    /// <summary>
    /// Returns a ticket that includes the popup type, ex. LoadingPopup z-order : 0 -> ticket = 32, popupType =0, lastTicket=0 
    /// </summary>
    /// <returns>
    /// The new ticket.
    /// </returns>
    /// <param name='pType'>
    /// The popup type.
    /// </param>
    public int GetNewTicket(PopupType pType)
    {
		// 2 digit for z order, the rest for popup type
		return (int)pType * 100 + GetLastPopupZ();
	}

    /// <summary>
    /// Returns one more than the last shown ticket's low two digits, or 0 when nothing is open. For
    /// example, a last ticket of 501 gives 2, so a type 3 popup shown next gets ticket 302. Only
    /// the most recent popup counts, so hiding it lets the next popup reuse its depth.
    /// </summary>
    public int GetLastPopupZ()
    {
		if(popupListSequence.Count < 1)
			return 0;
		int lastTicket = popupListSequence[ popupListSequence.Count - 1];
		return (lastTicket % 100 + 1 );
	}
    public void HidePopup(int ticket) 
    {
		Debug.Log( "!!!hide ticket popup" );
		if(!enabled)
		{
			return;
		}

        if (popupSequence.ContainsKey(ticket) )
        {
            PopupController pc = popupSequence[ticket];
            // Hide is started before the ticket is dropped from both collections, and isPopping is
            // not changed here.
            pc.Hide();
			popupSequence.Remove( ticket );
			for( int index = 0 ; index < popupListSequence.Count ; ++ index)
			{
				if(popupListSequence[index] == ticket)
				{
					// there is no need to break, since the ticket at the same value would be illegal 
					popupListSequence.Remove(popupListSequence[index]);
				}
			}
        }
	}
    
    public PopupController GetPopupByTicket(int ticket)
    {
        if (popupSequence.ContainsKey(ticket) )
        {
            return popupSequence[ticket];
        }
        return null;
    }
    
	public bool HideLastPopup()
	{
		//if this manager disable then return
		Debug.Log( "!!!hide last popup" );
		if(!enabled)
		{
			return false;
		}
		
		if(popupSequence.Count < 1 || popupListSequence.Count < 1)
			return false;
		// The list's last entry is the most recently shown popup that is still open, so repeated
		// calls close popups in reverse show order.
		int lastTicket = popupListSequence[ popupListSequence.Count - 1];
        if (popupSequence.ContainsKey( lastTicket ) )
        {
			HidePopup( lastTicket );
			return true;
        }
		return false;
	}
	
	public PopupController GetPopupByType(PopupType pType)
	{
		if(!enabled)
			return null;
		
		if(popupSequence.Count < 1 || popupListSequence.Count < 1)
			return null;
		
		// Dictionary enumeration order is not show order, so when several open popups share a
		// type, the one returned is not tied to which was shown first.
		foreach(PopupController pc in popupSequence.Values)
		{
			if(pc.GetPopupType() == pType)
			{
				return pc;
			}
		}
		
		return null;
	}
	
	// sometimes we may change scene when popup manager is enable
	// but its controlled popups hasn't been hidden correctly
	// so we need to force it to hide
	public bool ForceHidePopup(PopupType pType)
	{
		// Goes through GetPopupByType, so this returns false while the manager is disabled, even
		// if popups remain open.
		PopupController pc = GetPopupByType(pType);
		if(pc == null)
			return false;
		
		HidePopup( pc.showTicket );
		return true;
	}
	
	/// <summary>
	/// Called when a popup's show phase has ended. isPopping is cleared before the controller runs
	/// its own FinishShow step.
	/// </summary>
	public void OnPopupShowFinished(PopupController sender)
    {
        isPopping = false;
        sender.FinishShow();
    }
    
    public void OnPopupHideFinished(PopupController sender)
    {
        isPopping = false;
        sender.FinishHide();
    }
}
