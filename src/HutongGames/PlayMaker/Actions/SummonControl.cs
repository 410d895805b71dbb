using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Slot i of the profile's SelectedSummonArmy (auto heroes first, then the army, "Lock" for a
	/// closed slot) belongs to the i-th button, the "AutoHero" buttons before the "SummonControl"
	/// ones, and so does cooldown timer i. A summon needs the unit's MP and free spawn (UnitManager),
	/// its slot's coolDownTime over and the GameCore FSM's "summonInterval" over since the last one.
	/// An auto hero's button cools down after the hero dies.
	/// </summary>
	[ActionCategoryAttribute("Game Logic - Main Game")]
	[TooltipAttribute("Summon units from the summon buttons.")]
	public class SummonControl : FsmStateAction
	{
		[TooltipAttribute("Unit Manager")]
		[RequiredFieldAttribute]
		[CheckForComponentAttribute(typeof(UnitManager))]
		public FsmOwnerDefault unitMgrObject;

		private UserProfile userProfile;
		private UnitManager unitManager;
		private EnvManager envManager;
		private PlayMakerFSM gameCoreFsm;
		private List<string> summonKeys;
		private float[] coolDownTimer;
		private float summonCoolDown;
		private List<SummonButton> summonButtons;
		private bool waitingResponse = false;

		public override void Reset()
		{
			unitMgrObject = null;
			summonCoolDown = 0;
		}

		public override void OnEnter()
		{
			GameObject gameCore = Fsm.GetOwnerDefaultTarget(unitMgrObject);
			unitManager = gameCore.GetComponent<UnitManager>();
			envManager = gameCore.GetComponent<EnvManager>();
			gameCoreFsm = gameCore.GetComponent<PlayMakerFSM>();
			userProfile = Manager.UserProfileManager.GetSelectedProfile();
			summonKeys = userProfile.SelectedSummonArmy;
			// The tutorial's summon button (TutorialManager.setupSummon) brings a Trump from slot 2.
			if (unitManager.tutorialMode)
			{
				summonKeys = new List<string>(summonKeys);
				summonKeys[2] = "Trump";
			}
			coolDownTimer = new float[summonKeys.Count];

			summonButtons = new List<SummonButton>(GameObject.Find("AutoHero").GetComponentsInChildren<AutoHeroSummonButton>());
			summonButtons.AddRange(GameObject.Find("SummonControl").GetComponentsInChildren<SummonButton>());
			for (int i = 0; i < summonButtons.Count; i++)
			{
				summonButtons[i].summonControl = this;
				// The tutorial sets up its own button.
				if (!unitManager.tutorialMode)
				{
					SetupButton(summonButtons[i], i);
				}
			}

			if (userProfile.GameMode == GamePlayMode.PVP)
			{
				Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseSummonUnit;
			}
		}

		private void SetupButton(SummonButton button, int index)
		{
			if (summonKeys[index] == "Lock")
			{
				button.LockButton();
				return;
			}
			button.summonIndex = index;
			button.coolDownTimerIndex = index;
			Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(summonKeys[index]);
			button.SetupButton(unitDef);
			AutoHeroSummonButton autoButton = button as AutoHeroSummonButton;
			if (autoButton != null)
			{
				autoButton.CoolDownTimerLimit = float.Parse(unitDef.GetAttributeValue("coolDownTime"), CultureInfo.InvariantCulture);
			}
		}

		public override void OnFixedUpdate()
		{
			summonCoolDown = Mathf.Max(summonCoolDown - Time.deltaTime, 0);
			for (int i = 0; i < coolDownTimer.Length; i++)
			{
				coolDownTimer[i] = Mathf.Max(coolDownTimer[i] - Time.deltaTime, 0);
			}
			// The host checks the client's summons against these.
			if (userProfile.GameMode == GamePlayMode.PVP)
			{
				List<float> enemyTimer = Manager.UserProfileManager.EnemyProfile.CoolDownTimer;
				for (int i = 0; i < enemyTimer.Count; i++)
				{
					enemyTimer[i] = Mathf.Max(enemyTimer[i] - Time.deltaTime, 0);
				}
			}
			UpdateSummonButton();
		}

		/// <summary>
		/// A button takes presses only when its fill is done and its unit can be summoned now; an
		/// auto hero's button shows that with its ready image and never takes presses itself.
		/// </summary>
		private void UpdateSummonButton()
		{
			foreach (SummonButton button in summonButtons)
			{
				if (button.summonIndex < 0)
				{
					continue;
				}
				bool valid = !button.FilledButton.filling && ValidToSummon(button.summonIndex, button.coolDownTimerIndex);
				if (!(button is AutoHeroSummonButton))
				{
					button.FilledButton.allowPress = valid;
				}
				button.DisableButton(!valid);
			}
		}

		public override void OnExit()
		{
			foreach (SummonButton button in summonButtons)
			{
				button.summonControl = null;
			}
		}

		public bool ValidToSummon(int summonIndex, int coolDownTimerIndex)
		{
			return !waitingResponse && summonCoolDown <= 0 && coolDownTimer[coolDownTimerIndex] <= 0
				&& unitManager.AbleSummonUnit(summonKeys[summonIndex]);
		}

		/// <summary>
		/// The summoned unit, or null when it can't be summoned now. A PVP client only asks the host
		/// and summons when the answer comes.
		/// </summary>
		public GameObject PressedSummonButton(int summonIndex, int coolDownTimerIndex)
		{
			if (summonIndex < 0 || !ValidToSummon(summonIndex, coolDownTimerIndex))
			{
				return null;
			}
			if (userProfile.GameMode == GamePlayMode.PVP)
			{
				if (!Manager.PhotonNetworkManager.IsHost())
				{
					SendRequestSummon(EventSender.Client, summonIndex, coolDownTimerIndex);
					waitingResponse = true;
					return null;
				}
				SendRequestSummon(EventSender.Host, summonIndex, coolDownTimerIndex);
			}
			Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(summonKeys[summonIndex]);
			return Summon(summonIndex, coolDownTimerIndex, unitManager.GetNextSpawnPosition(unitDef, UnitOwner.Player));
		}

		private GameObject Summon(int summonIndex, int coolDownTimerIndex, Vector3 position)
		{
			Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(summonKeys[summonIndex]);
			GameObject unit = unitManager.UnitSpawn(unitManager.GetNextSummonUnitName(UnitOwner.Player, unitDef.Key), unitDef, position, UnitOwner.Player);
			summonCoolDown = gameCoreFsm.FsmVariables.GetFsmFloat("summonInterval").Value;
			coolDownTimer[coolDownTimerIndex] = float.Parse(unitDef.GetAttributeValue("coolDownTime"), CultureInfo.InvariantCulture);

			foreach (SummonButton button in summonButtons)
			{
				if (button.summonIndex != summonIndex)
				{
					continue;
				}
				AutoHeroSummonButton autoButton = button as AutoHeroSummonButton;
				if (autoButton != null)
				{
					unit.GetComponent<Character>().unitDeadEvent += autoButton.CoolDownButton;
				}
				else
				{
					// The whole group fills for the summon interval, the pressed button for its own
					// cooldown.
					button.FilledButton.SetGroupFillDuration(summonCoolDown);
					button.FilledButton.TriggerGroupButton(true);
					button.FilledButton.FillDuration = coolDownTimer[coolDownTimerIndex];
				}
			}
			return unit;
		}

		public void SendRequestSummon(EventSender sender, int summonIndex, int coolDownTimerIndex)
		{
			Hashtable requestValue = new Hashtable();
			requestValue.Add(ParamKeyBasic.Sender, sender);
			requestValue.Add(ParamKeySummonEvent.CardIndex, summonIndex);
			requestValue.Add(ParamKeySummonEvent.ServerTimeTick, (int)(Time.realtimeSinceStartup * 1000));
			requestValue.Add(ParamKeySummonEvent.SummonIndex, summonIndex);
			requestValue.Add(ParamKeySummonEvent.CoolDownTimerIndex, coolDownTimerIndex);
			Manager.RequestManager.SendRequestSummon(requestValue);
		}

		/// <summary>
		/// The host's answer to this client's request: the unit comes at the host's spawn position,
		/// seen from this side. The host also gets answers to its own requests and leaves them.
		/// </summary>
		public void HandleResponseSummonUnit(byte eventCode, Hashtable evData)
		{
			if (!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.SummonUnit, evData) || !waitingResponse)
			{
				return;
			}
			waitingResponse = false;
			if (!(bool)evData[(int)ParamKeySummonEvent.AllowSummon])
			{
				return;
			}
			Vector3 position = envManager.ConvertPositionToOtherSide(UnitOwner.Enemy, (Vector3)evData[(int)ParamKeySummonEvent.SummonPosition]);
			Summon((int)evData[(int)ParamKeySummonEvent.SummonIndex], (int)evData[(int)ParamKeySummonEvent.CoolDownTimerIndex], position);
		}
	}
}
