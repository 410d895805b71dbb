using UnityEngine;
using System.Collections;
using System.Globalization;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Skill slot i is the hero's SpDef[i]; casting it starts that slot's cooldown, its
	/// "attackCoolDown" in seconds (1 without one). No skill is cast while the GameCore FSM's
	/// "freezeSkill" is on.
	/// </summary>
	[ActionCategoryAttribute("Game Logic - Main Game")]
	[TooltipAttribute("Control the hero.")]
	public class HeroControl : FsmStateAction
	{
		[TooltipAttribute("Unit Manager")]
		[RequiredFieldAttribute]
		[CheckForComponentAttribute(typeof(UnitManager))]
		public FsmOwnerDefault unitMgrObject;

		private UserProfile userProfile;
		private UnitManager unitManager;
		private EnvManager envManager;
		private PlayMakerFSM gameCoreFsm;
		private SkillButton[] skillButtons;
		private float[] spCoolDownTimer;
		private Character.Direction heroMoveDirection;
		private bool waitingResponse = false;

		public float[] SpCoolDownTimer
		{
			get { return spCoolDownTimer; }
		}

		public Character.Direction HeroMoveDirection
		{
			get { return heroMoveDirection; }
			set { heroMoveDirection = value; }
		}

		public override void Reset()
		{
			unitMgrObject = null;
		}

		public override void OnEnter()
		{
			GameObject gameCore = Fsm.GetOwnerDefaultTarget(unitMgrObject);
			unitManager = gameCore.GetComponent<UnitManager>();
			envManager = gameCore.GetComponent<EnvManager>();
			gameCoreFsm = gameCore.GetComponent<PlayMakerFSM>();
			userProfile = Manager.UserProfileManager.GetSelectedProfile();

			skillButtons = GameObject.Find("SkillControl").GetComponentsInChildren<SkillButton>();
			spCoolDownTimer = new float[skillButtons.Length];
			foreach (SkillButton button in skillButtons)
			{
				button.heroControl = this;
			}
			foreach (HeroControlButton button in UnityEngine.Object.FindObjectsOfType(typeof(HeroControlButton)))
			{
				button.HeroController = this;
			}

			if (userProfile.GameMode == GamePlayMode.PVP)
			{
				Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestHeroMove;
				Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseSpecialAttack;
			}
		}

		public override void OnFixedUpdate()
		{
			for (int i = 0; i < spCoolDownTimer.Length; i++)
			{
				spCoolDownTimer[i] = Mathf.Max(spCoolDownTimer[i] - Time.deltaTime, 0);
			}
			// A button takes presses only when its fill is done and its skill can be cast now.
			foreach (SkillButton button in skillButtons)
			{
				bool valid = !button.FilledButton.filling && ValidToUseSkill(button.spIndex);
				button.FilledButton.AllowPress = valid;
				button.DisableButton(!valid);
			}
		}

		public override void OnExit()
		{
			foreach (SkillButton button in skillButtons)
			{
				button.heroControl = null;
			}
		}

		public bool ValidToUseSkill(int spIndex)
		{
			return !waitingResponse && spIndex < unitManager.SummonedHero.SpDef.Count && spCoolDownTimer[spIndex] <= 0
				&& !gameCoreFsm.FsmVariables.GetFsmBool("freezeSkill").Value;
		}

		/// <summary>
		/// True when the skill was cast now. A PVP client only asks the host and casts when the
		/// answer comes.
		/// </summary>
		public bool PressedSkillButton(int spIndex)
		{
			if (!ValidToUseSkill(spIndex))
			{
				return false;
			}
			if (userProfile.GameMode == GamePlayMode.PVP)
			{
				if (!Manager.PhotonNetworkManager.IsHost())
				{
					SendRequestSpecialAttack(EventSender.Client, spIndex);
					waitingResponse = true;
					return false;
				}
				SendRequestSpecialAttack(EventSender.Host, spIndex);
			}
			CastSkill(spIndex);
			return true;
		}

		private void CastSkill(int spIndex)
		{
			Hero hero = unitManager.SummonedHero;
			Definition spDef = hero.SpDef[spIndex];
			spCoolDownTimer[spIndex] = spDef.GetAttributeValue("attackCoolDown") != null ? float.Parse(spDef.GetAttributeValue("attackCoolDown"), CultureInfo.InvariantCulture) : 1.0f;
			hero.DoHeroSPAttack(spIndex, int.Parse(userProfile.SPLevel[spDef.Key].LevelNum));
		}

		/// <summary>
		/// Sets the hero's direction; in PVP the other side's copy of the hero follows.
		/// </summary>
		public void Move()
		{
			Hero hero = unitManager.SummonedHero;
			hero.MoveDirection = heroMoveDirection;
			if (userProfile.GameMode == GamePlayMode.PVP)
			{
				Hashtable requestValue = new Hashtable();
				requestValue.Add(ParamKeyHeroMove.Direction, heroMoveDirection);
				requestValue.Add(ParamKeyHeroMove.Position, envManager.ConvertPositionToOtherSide(UnitOwner.Player, hero.transform.position));
				Manager.RequestManager.SendRequestHeroMove(requestValue);
			}
		}

		/// <summary>
		/// The other side's hero moves: here it walks the mirrored way from the position it was at.
		/// </summary>
		public void HandleRequestHeroMove(byte eventCode, Hashtable evData)
		{
			if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.HeroMove, evData))
			{
				return;
			}
			Hero enemyHero = unitManager.SummonedEnemyHero;
			enemyHero.MoveDirection = enemyHero.FlipDirection((Character.Direction)(int)evData[(int)ParamKeyHeroMove.Direction]);
			enemyHero.transform.position = (Vector3)evData[(int)ParamKeyHeroMove.Position];
		}

		/// <summary>
		/// The position goes as the other side sees it, where the hero's copy stands mirrored.
		/// </summary>
		public void SendRequestSpecialAttack(EventSender sender, int spIndex)
		{
			Hashtable requestValue = new Hashtable();
			requestValue.Add(ParamKeyBasic.Sender, sender);
			requestValue.Add(ParamKeySPAttack.SPIndex, spIndex);
			requestValue.Add(ParamKeySPAttack.Position, envManager.ConvertPositionToOtherSide(UnitOwner.Player, unitManager.SummonedHero.transform.position));
			Manager.RequestManager.SendRequestSpecialAttack(requestValue);
		}

		/// <summary>
		/// The host's answer to this client's request: the hero stands where the host has it and
		/// casts.
		/// </summary>
		public void HandleResponseSpecialAttack(byte eventCode, Hashtable evData)
		{
			if (!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.SpecialAttack, evData) || !waitingResponse)
			{
				return;
			}
			waitingResponse = false;
			int spIndex = (int)evData[(int)ParamKeySPAttack.SPIndex];
			unitManager.SummonedHero.transform.position = envManager.ConvertPositionToOtherSide(UnitOwner.Enemy, (Vector3)evData[(int)ParamKeySPAttack.Position]);
			CastSkill(spIndex);
			foreach (SkillButton button in skillButtons)
			{
				if (button.spIndex == spIndex)
				{
					button.FilledButton.FillDuration = spCoolDownTimer[spIndex];
					button.FilledButton.TriggerButton(true);
				}
			}
		}
	}
}
