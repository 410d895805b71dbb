/*
 * Runs one battle from start to end. Awake reads the selected profile's game mode. For PVP it
 * subscribes network handlers and starts a 3-second delay before a start-ready handshake, while
 * FakePVP just clears the pending-start flag after the same delay. The unit manager's win/lose
 * callback, the time-up check in Update, the host's game-end request and disconnects all lead into
 * ProcessGameEnd. It stores the first non-Normal result, broadcasts outcomes to both sides and
 * starts WaitForSecondsGameEnd, which stops play and signals the game-core state machine. In PVP
 * the host decides the result and sends the mirrored outcome and award points to the other client.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon.LoadBalancing;

public class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Event sent to the game-core state machine after the end-of-game coroutine has stopped units,
	/// MP generation and the timer.
	/// </summary>
	private const string GAME_END_EVENT_NAME = "GameCore/GAME_END";
	/// <summary>
	/// Event sent to the same state machine when the player confirms the disconnect popup.
	/// </summary>
	private const string EVENT_NAME_FINISHED = "FINISHED";

    /// <summary>
    /// Match result; stays Normal while play continues, is set by ProcessGameEnd only while still
    /// Normal, and so keeps its first non-Normal value afterwards.
    /// </summary>
    public PlayerWinLose playerWinLose;
	public UnitManager unitManager;
	private MPGenerator mpGenerator;
	private PlayMakerFSM gameCoreFsm;
	private DropItemsManager dropItemsManager;
	private GameTimer gameTimer;
	private bool isPaused;
    public bool tutorialMode = false;
    /// <summary>
    /// Ticket of a popup that ShowDisconnectPopup hides before showing its own message; set from
    /// outside through RetryPopupTicket.
    /// </summary>
    private int retryPopupTicket = 0;
    private GamePlayMode currentGameMode;
    /// <summary>
    /// True while a PVP or FakePVP match waits to start; cleared by WaitForSecondsStartGame for
    /// FakePVP, or by either ready handler for PVP.
    /// </summary>
    private bool pendingStartGame = false;
    /// <summary>
    /// PVP award points; the host keeps its own calculation, while the other client takes the value
    /// carried by the host's game-end request.
    /// </summary>
    int pvpAwardPoint = 0;
    /// <summary>
    /// Set once the host's award value arrives, so the local calculation in ProcessGameEnd no
    /// longer overwrites it.
    /// </summary>
    bool pvpPointReceived = false;

    /// <summary>
    /// Seconds given to the game timer in both PVP modes.
    /// </summary>
    private int PVP_TIME_LIMIT = 180;
    private string statusMsg = string.Empty;

    public PlayerWinLose PlayerWinLose
    {
        get { return this.playerWinLose; }
        set { this.playerWinLose = value; }
    }

    public int RetryPopupTicket
    {
        get { return this.retryPopupTicket; }
        set { this.retryPopupTicket = value; }
    }

    public bool PendingStartGame
    {
        get { return this.pendingStartGame; }
    }

    /// <summary>
    /// Stage level of the running match; PVE reads it from the dungeon configuration, both PVP
    /// modes force it to 1.
    /// </summary>
    public static int CurrentLevel { get; private set; }

    public int PvpAwardPoint
    {
        get { return this.pvpAwardPoint; }
        set { this.pvpAwardPoint = value; }
    }

    public void Awake()
    {
        currentGameMode = Manager.UserProfileManager.GetSelectedProfile().GameMode;

        UserProfile selectedProfile = Manager.UserProfileManager.GetSelectedProfile();

        // Get component references
        this.gameTimer      = GameObject.Find("Timer").GetComponent<GameTimer>();
        this.mpGenerator    = GetComponent<MPGenerator>();
        this.gameCoreFsm    = GetComponent<PlayMakerFSM>();
        this.dropItemsManager = GetComponent<DropItemsManager>();

        Debug.Log("LevelMange Awake " + selectedProfile.CurrentDungeon + ":" + selectedProfile.CurrentStage);
        // Set from the stage first for every mode; the PVP cases then overwrite it with 1.
        CurrentLevel = Manager.DungeonConfig.GetStageLevel(selectedProfile.CurrentDungeon, selectedProfile.CurrentStage);
        switch (currentGameMode)
        {
            case GamePlayMode.PVE:
                this.pendingStartGame = false;
                Muneris.LogEventParams("[PVE] Start of stage " + selectedProfile.CurrentDungeon + "-" + selectedProfile.CurrentStage,
                    "Hero", Manager.UserProfileManager.GetSelectedHero()); 
                // Second analytics event with dungeon and stage padded to two digits, e.g. dungeon
                // 3 stage 7 gives 03-07.
                Muneris.LogEventParams("* [PVE] Start of stage " + selectedProfile.CurrentDungeon.ToString("00") + "-" + selectedProfile.CurrentStage.ToString("00"),
                    "Hero", Manager.UserProfileManager.GetSelectedHero());
                break;
            case GamePlayMode.PVP:
                this.pendingStartGame = true;
                CurrentLevel = 1;
                // Handlers are added on each PVP Awake; custom handlers are cleared in OnDisable
                // and the network event handler is removed in OnDestroy or PlayerDisconnnected.
                Manager.PhotonNetworkManager.EventHandler += this.HandleNetworkEvent;
                Manager.PhotonNetworkManager.CustomEventHandler += HandleStartGameReady;
                Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseGameReady;
                Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestGameEnd;
                Manager.PhotonNetworkManager.CustomEventHandler += HandleRetryRequest;
                // endGameWaitTime is only waited on in PVE, so zero here plus the 1.5 set on a
                // loss have no effect on PVP timing.
                endGameWaitTime = 0;
                gameTimer.TimeLimit = PVP_TIME_LIMIT;
                Muneris.LogEventParams("[PVP] Start of PVP", 
                    "Hero", Manager.UserProfileManager.GetSelectedHero());
                // Stopping first by name leaves only one start delay running if this code runs
                // again.
                StopCoroutine("WaitForSecondsStartGame");
                StartCoroutine("WaitForSecondsStartGame");
                break;
            case GamePlayMode.FakePVP:
                // FakePVP reports the 1stPVP action to M2Wrapper and subscribes no network
                // handlers.
                Manager.M2Wrapper.CompleteAction("1stPVP");
                this.pendingStartGame = true;
                CurrentLevel = 1;
                endGameWaitTime = 0;
                gameTimer.TimeLimit = PVP_TIME_LIMIT;
                Muneris.LogEventParams("[PVP] Start of PVP",
                    "Hero", Manager.UserProfileManager.GetSelectedHero());
                StopCoroutine("WaitForSecondsStartGame");
                StartCoroutine("WaitForSecondsStartGame");
                break;
        }
    }

    /// <summary>
    /// Gives both modes 3 seconds after load. In PVP it then sends the start-ready request, and the
    /// reply or the other side's own request clears pendingStartGame in the handlers below; FakePVP
    /// clears it directly.
    /// </summary>
    IEnumerator WaitForSecondsStartGame()
    {
        yield return new WaitForSeconds(3.0f);
        switch (currentGameMode)
        {
            case GamePlayMode.PVP:
                Manager.RequestManager.SendStartGameReady(new Hashtable());
                break;
            case GamePlayMode.FakePVP:
                this.pendingStartGame = false;
                break;
        }
    }

    public void OnDisable()
	{
        // Guarded so teardown does not depend on the network manager being present.
        if (Manager.PhotonNetworkManager != null)
        {
            Manager.PhotonNetworkManager.ResetCustomEventHandler();
        }
    }

    public void Start()
    {
        if (this.unitManager == null)
        {
            this.unitManager = this.GetComponent<UnitManager>();
        }
        // Wired in Start, after unitManager has been found on this object when not set beforehand.
        unitManager.winLoseHandler += new WinLoseHandler(this.CheckWinLose);
    }

	/// <summary>
	/// Called by the unit manager and by Update on time-up. The end starts only when the computed
	/// result is not Normal and differs from the stored one: stored Normal and computed Win ends
	/// the game, while a repeated Win is ignored. In both PVP modes only the host saves the record
	/// and sends the mirrored result.
	/// </summary>
	public void CheckWinLose(object sender)
    {
        // A sender that is not a UnitManager leaves Normal, so the call does nothing.
        PlayerWinLose tempWinLose = global::PlayerWinLose.Normal;
        if (sender is UnitManager)
        {
            UnitManager unitManager = (UnitManager)sender;
            tempWinLose = unitManager.CheckWinLose();
        }

        Debug.Log("playerWinLose :" + global::PlayerWinLose.GetName(typeof(global::PlayerWinLose), playerWinLose)
            +"tempWinLose:" + global::PlayerWinLose.GetName(typeof(global::PlayerWinLose), tempWinLose));
        if (this.playerWinLose != tempWinLose && tempWinLose != global::PlayerWinLose.Normal)
        {
            ProcessGameEnd(tempWinLose);
            if (currentGameMode == GamePlayMode.PVP || currentGameMode == GamePlayMode.FakePVP)
            {
                if (Manager.PhotonNetworkManager.IsHost())
                {
                    Manager.UserProfileManager.SavePVPRecord(tempWinLose);
                    SendGameEndRequest();
                }
            }
        }
    }

    /// <summary>
    /// Only the first result is stored and gets its sound or timer change; later calls still
    /// rebroadcast outcomes and restart the end coroutine.
    /// </summary>
    public void ProcessGameEnd(PlayerWinLose playerWinLose)
    {
        Manager.Audio.StopBackgroundMusic();

        if (this.playerWinLose == global::PlayerWinLose.Normal)
        {
            this.playerWinLose = playerWinLose;
            if (this.playerWinLose == global::PlayerWinLose.Draw)
            {
                // A draw fills the timer to its limit.
                gameTimer.EllapsedTime = gameTimer.TimeLimit;
            }
            else if (this.playerWinLose == global::PlayerWinLose.Win)
            {
                Manager.Audio.SoundControl.PlaySFX((int)SoundControl.InGameSFX.Victory, false);
            }
            else
            {
                // A loss shortens the PVE end delay from its default 3 seconds to 1.5.
                this.endGameWaitTime = 1.5f;
                Manager.Audio.SoundControl.PlaySFX((int)SoundControl.InGameSFX.Fail, false);
            }
        }
        

        if (currentGameMode == GamePlayMode.PVE)
        {
            unitManager.BroadcastWinLoseEvent(UnitOwner.Player, playerWinLose);
            // In PVE any non-Win result, Draw included, gives the enemy a Win.
            unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy, playerWinLose == global::PlayerWinLose.Win ? global::PlayerWinLose.Lose : global::PlayerWinLose.Win);
            unitManager.StopWaveResolver();
        }
        else
        {
            unitManager.BroadcastWinLoseEvent(UnitOwner.Player, playerWinLose);
            if (playerWinLose == global::PlayerWinLose.Win)
            {
                unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy, global::PlayerWinLose.Lose);
            }
            else if (playerWinLose == global::PlayerWinLose.Lose)
            {
                unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy, global::PlayerWinLose.Win);
            }
            else
            {
                unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy, global::PlayerWinLose.Draw);
            }

            // Award points are computed only in real PVP; FakePVP keeps whatever value
            // pvpAwardPoint already holds.
            if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP)
            {
                int awardPoint = unitManager.UnitCounter.CalculatePVPAward(UnitOwner.Player);
                if (Manager.PhotonNetworkManager.IsHost())
                {
                    pvpAwardPoint = awardPoint;
                }
                else
                {
                    // If the host's value already came through HandleRequestGameEnd, it is kept.
                    if (!pvpPointReceived)
                        pvpAwardPoint = awardPoint;
                }
            }
            Debug.Log("local cal " + pvpAwardPoint);
        }

        // Restarting by name keeps a single end sequence even when ProcessGameEnd runs more than
        // once.
        StopCoroutine("WaitForSecondsGameEnd");
        StartCoroutine("WaitForSecondsGameEnd");
    }

    public float endGameWaitTime = 3.0f;
    /// <summary>
    /// Waits endGameWaitTime only in PVE, then finishes the units, sets the MP generator's
    /// TriggerTimer to the pause state, stops the timer and sends the game-end event if a state
    /// machine was found on this object.
    /// </summary>
    IEnumerator WaitForSecondsGameEnd()
    {
        if (currentGameMode == GamePlayMode.PVE)
        {
            yield return new WaitForSeconds(endGameWaitTime);
        }
        unitManager.GameFinish();
        mpGenerator.TriggerTimer = isPaused;
        gameTimer.StopTimer();
        if (this.gameCoreFsm != null)
        {
            this.gameCoreFsm.SendEvent(GAME_END_EVENT_NAME);
        }
    }

    /// <summary>
    /// Sends the outcome as seen by the other side: Win becomes Lose, Lose becomes Win, anything
    /// else Draw, together with award points calculated for the Enemy owner, which the receiver
    /// stores as its own.
    /// </summary>
    public void SendGameEndRequest()
    {
        Hashtable args = new Hashtable();
        if (playerWinLose == PlayerWinLose.Win)
            args.Add(ParamKeyGameEnd.PlayerWinLose, PlayerWinLose.Lose);
        else if (playerWinLose == PlayerWinLose.Lose)
            args.Add(ParamKeyGameEnd.PlayerWinLose, PlayerWinLose.Win);
        else
            args.Add(ParamKeyGameEnd.PlayerWinLose, PlayerWinLose.Draw);
        args.Add(ParamKeyGameEnd.PVPAwardPoint, unitManager.UnitCounter.CalculatePVPAward(UnitOwner.Enemy));

        Manager.RequestManager.SendRequestGameEnd(args);
    }

    public void Update()
	{
        switch (currentGameMode)
        {
            case GamePlayMode.PVP:
                // Only the host acts on PVP time-up, and only while no result is stored, so the
                // check does not repeat every frame after the end.
                if (gameTimer.IsTimeUp() && Manager.PhotonNetworkManager.IsHost() && playerWinLose == global::PlayerWinLose.Normal)
                {
                    unitManager.ProcessTimeUp();
                    CheckWinLose(unitManager);
                }
                break;
            case GamePlayMode.FakePVP:
                // FakePVP has no host check, since no opponent client takes part.
                if (gameTimer.IsTimeUp() && playerWinLose == global::PlayerWinLose.Normal)
                {
                    unitManager.ProcessTimeUp();
                    CheckWinLose(unitManager);
                }
                break;
        }
    }

    public void OnDestroy()
    {
        Debug.Log("levelManager destroy");
        if (Manager.PhotonNetworkManager != null)
        {
            // Only the network event handler is removed here; custom handlers are cleared in
            // OnDisable.
            Manager.PhotonNetworkManager.EventHandler -= this.HandleNetworkEvent;
        }
    }

	public void OnGUI2()
    {
        // Draws a Win button at the top right in PVE that forces a win.
        if (currentGameMode == GamePlayMode.PVE && GUI.Button(new Rect(Screen.width - 100, 80, 100, 40), "Win")) {
			ProcessGameEnd(global::PlayerWinLose.Win);
		}
	}
	
	public bool isGamePaused()
	{
		return isPaused;
	}

    float pauseTimeScale = 1;
	/// <summary>
	/// Toggles pause. The current time scale is saved before freezing and restored on resume, so a
	/// game running at 2 returns to 2 rather than 1.
	/// </summary>
	public void PauseInGame()
    {
		isPaused = !isPaused;
        if (isPaused)
        {
            pauseTimeScale = Time.timeScale;
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = pauseTimeScale;
        }
    }

    /// <summary>
    /// Popup callback; only Confirm moves the game-core state machine on with FINISHED.
    /// </summary>
    public void PressQuitMessage(PopupResponse response)
    {
        switch (response)
        {
            case PopupResponse.Confirm:
				this.gameCoreFsm.SendEvent(EVENT_NAME_FINISHED);
				break;
            case PopupResponse.Cancel:
                break;
            case PopupResponse.Close:
                break;
        }
    }

    /// <summary>
    /// The other side's start-ready request: clears the pending start and answers it, so that side
    /// is released by the reply.
    /// </summary>
    public void HandleStartGameReady(byte eventCode, Hashtable evData)
    {
        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.StartGameReady, evData))
            return;

        Debug.Log("receive Start game");
        pendingStartGame = false;
        Manager.ResponseManager.SendResponseGameReady(new Hashtable());
    }

    /// <summary>
    /// Reply to this client's own start-ready request; clears the pending start.
    /// </summary>
    public void HandleResponseGameReady(byte eventCode, Hashtable evData)
    {
        if (!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.StartGameReady, evData))
            return;

        Debug.Log("receive repsonse Start game");
        pendingStartGame = false;
    }

    /// <summary>
    /// Game-end request from the host: takes the mirrored result and award points, marks the points
    /// received, ends the game locally and saves the record. A request missing either key returns
    /// before anything changes.
    /// </summary>
    public void HandleRequestGameEnd(byte eventCode, Hashtable evData)
    {
        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.GameEnd, evData))
            return;

        if (!evData.Contains((int)ParamKeyGameEnd.PlayerWinLose) || !evData.Contains((int)ParamKeyGameEnd.PVPAwardPoint))
        {
            Debug.Log("Require key not found");
            return;
        }
        // The result arrives as an int in the table and is cast back to the enum.
        PlayerWinLose playerWinLose = (PlayerWinLose)((int)evData[(int)ParamKeyGameEnd.PlayerWinLose]);
        pvpAwardPoint = (int)evData[(int)ParamKeyGameEnd.PVPAwardPoint];
        pvpPointReceived = true;
        Debug.Log("recevice " + pvpAwardPoint);
        ProcessGameEnd(playerWinLose);
        Manager.UserProfileManager.SavePVPRecord(playerWinLose);
    }

    public void HandleRetryRequest(byte eventCode, Hashtable evData)
    {
        if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.Retry, evData))
            return;

        if (!evData.ContainsKey(ParamKeyRetry.Retry))
        {
            Debug.Log("ParamKeyRetry.Retry not found");
            return;
        }

        bool isRetry = (bool)evData[ParamKeyRetry.Retry];
        // Passes the retry flag to the state machine's receiveRetryRequest variable.
        gameCoreFsm.FsmVariables.GetFsmBool("receiveRetryRequest").Value = isRetry;
    }

    /// <summary>
    /// When this client's state is Disconnected, any event counts as the player leaving; otherwise
    /// Disconnected means the player and PlayerDisconnected the opponent, and other events are
    /// ignored.
    /// </summary>
    public void HandleNetworkEvent(PhotonNetworkManager pnManager, PhotonNetworkEvent e, object data)
    {
        Debug.Log("****** " + this.name + " : " + e + " " + Manager.PhotonNetworkManager.State);
        if (Manager.PhotonNetworkManager.State == ClientState.Disconnected)
        {
            Debug.Log("player disconnect " + (int)data);
            PlayerDisconnnected(DisconnectState.Player);
            return;
        }
        else
        {
            Debug.Log("player disconnect " + (int)data);
            switch (e)
            {
                case PhotonNetworkEvent.Disconnected:
                    PlayerDisconnnected(DisconnectState.Player);
                    break;
                case PhotonNetworkEvent.PlayerDisconnected:
                    PlayerDisconnnected(DisconnectState.Opponent);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Ends an unfinished match as a Draw, tells the state machine who left and unsubscribes, so
    /// later network events no longer reach this object.
    /// </summary>
    private void PlayerDisconnnected(DisconnectState disconnectPlayer)
    {
        if (playerWinLose == global::PlayerWinLose.Normal)
        {
            ProcessGameEnd(global::PlayerWinLose.Draw);
        }
        gameCoreFsm.FsmVariables.GetFsmInt("playerDisconnect").Value = (int)disconnectPlayer;
        Manager.PhotonNetworkManager.EventHandler -= this.HandleNetworkEvent;
    }

    /// <summary>
    /// A value of 1 shows the player-disconnect text, any other value the opponent text; the
    /// popup's OK response runs PressQuitMessage.
    /// </summary>
    public void ShowDisconnectPopup(int disconnectedPlayer)
    {
        Localization loc = Localization.instance;
        Manager.PopupManager.HidePopup(retryPopupTicket);
        Hashtable param = new Hashtable();
        param.Add("Title", " ");
        if (disconnectedPlayer == 1)
        {
            param.Add("Message", loc.Get("txt_PlayerDisconnectInGame"));
        }
        else
        {
            param.Add("Message", loc.Get("txt_OpponentDisconnectInGame"));
        }
        param.Add("OKButtonLabel", loc.Get("txt_OK"));
        param.Add("OKButtonPosition", "0,-120");
        param.Add("CloseButtonVisible", "False");
        param.Add("PopupIcon", "UI_popup_icon_warning");
        // The popup definition id is the numeric PopupType value as text.
        string popupID = "" + (int)PopupType.Massage;
        Definition def = new Definition(popupID);
        def.AttributeMap = param;
        Manager.PopupManager.ShowPopup(this.PressQuitMessage, def);
        Muneris.LogEvent("[PVP] Disconnect in Game");    	
    }
}
