/*
 * Runs one tutorial step as a PlayMaker action. On entering the state it caches the owner's
 * TutorialObjectCollector and prepares the scene for the step chosen by tutorialChecking, for
 * example by spawning enemies, changing Defense values, enabling buttons or registering callbacks.
 * The step is then completed in one of two ways: OnFixedUpdate polls a condition (hero position,
 * enemy gap, hero HP or a picked-up item), or a callback registered in SetupChecking fires. Either
 * way it ends by sending sendEvent. OnEnter must run before the first fixed update, because the
 * polled transforms and the collector are assigned there.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{

	using TutorialChecking = TutorialManager.TutorialChecking;
	[ActionCategory("Game Logic - Tutorial")]
	public class TutorialCheckingControl : FsmStateAction
	{
		public FsmOwnerDefault ownerDefault;
		
		[Tooltip("Event to send.")]
		public FsmEvent sendEvent;

		public int tutorialSection;
		/// <summary>
		/// Assigned in OnEnter from the owner object; every setup branch and handler reaches the
		/// managers and buttons through it.
		/// </summary>
		private TutorialObjectCollector collector;
		/// <summary>
		/// Nothing in this action assigns it. It selects both the setup branch and the completion
		/// check, so one action instance handles exactly one step.
		/// </summary>
		public TutorialChecking tutorialChecking;
		public Transform heroTransform;
		public Transform enemyTransform;
		/// <summary>
		/// HP snapshot taken when ENEMY_ATTACK is set up; any lower value seen later counts as the
		/// hero having been hit.
		/// </summary>
		public float heroHP;

		/// <summary>
		/// Local x of the last dead enemy or portal; drops and the next goblin are placed relative
		/// to it.
		/// </summary>
		public float enemyPosX;
		
		public override void Reset()
		{
		}
		
		// Code that runs on entering the state.
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(ownerDefault);
			collector = go.GetComponent<TutorialObjectCollector> ();
			tutorialSection = collector.tutorialManager.tutorialSection;
			SetupChecking ();
		}
		
		public override void OnExit()
		{

		}

		/// <summary>
		/// Only HERO_MOVE, ENEMY_COMING, ENEMY_ATTACK and PICK_ITEM are polled here; the other
		/// steps finish through callbacks registered in SetupChecking.
		/// </summary>
		public override void OnFixedUpdate(){

			switch(tutorialChecking){
			case TutorialChecking.NONE: break;
			case TutorialChecking.HERO_MOVE: 
				// The hero passes once its local x goes beyond 6; for example, 6.2 sends the event
				// and 5.9 does not.
				if(heroTransform.localPosition.x > 6f){
					Fsm.Event(sendEvent);
				}
				break;
			case TutorialChecking.ENEMY_COMING: 
				// Compares the enemy's lead over the hero. With the goblin spawned at x 15 and the
				// hero at 13.5, the gap of 1.5 exceeds 1, so the camera follows the goblin and the
				// step ends.
				if(enemyTransform.localPosition.x - heroTransform.localPosition.x > 1f){
					collector.cameraMove.ChangeTarget(enemyTransform.gameObject);
					Fsm.Event(sendEvent);
				}
				break;
			case TutorialChecking.ENEMY_ATTACK: 
				// A drop below the snapshot ends the step. The fast enemy is slowed from 20 to 1
				// and the hero's Defense goes back to 1000.
				if(heroHP > collector.unitManager.SummonedHero.Hp){
					if(collector.tutorialManager.enemy != null)
						collector.tutorialManager.enemy.MoveSpeed = 1f;
					collector.unitManager.SummonedHero.Defense = 1000;
					Fsm.Event(sendEvent);
				}
				break;
			case TutorialChecking.SUMMON_ALLY: break;
			case TutorialChecking.PICK_ITEM: 
				// A null dropItem is treated as the item having been picked up. ItemPicked ignores
				// its argument, so null is passed.
				if(collector.tutorialManager.dropItem == null){
					ItemPicked(null);
				}
				break;
			}
		}

		/// <summary>
		/// Steps that wait for a death set the target's Defense to 0 and subscribe a handler to its
		/// death event. Each handler removes itself when it runs.
		/// </summary>
		private void SetupChecking(){
			switch(tutorialChecking){
			case TutorialChecking.NONE: break;
			case TutorialChecking.HERO_MOVE: 
				heroTransform = collector.unitManager.SummonedHero.transform;
				collector.unitManager.HomePortal.Defense = 1000;
				collector.unitManager.EnemyPortal.Defense = 1000;
				collector.unitManager.SummonedHero.Defense = 1000;
				collector.moveLeft.collider.enabled = false;
				collector.moveRight.collider.enabled = true;
				collector.mpButton.AllowPass = false;
				break;
			case TutorialChecking.ENEMY_COMING:
				// AddEnemy overwrites tutorialManager.enemy, so the following lines act on the
				// newly spawned goblin.
				collector.tutorialManager.AddEnemy ("T01_Goblin", new Vector3 (15, 0.08f, 0));
				collector.tutorialManager.enemy.Defense = 1000;
				heroTransform = collector.unitManager.SummonedHero.transform;
				enemyTransform = collector.tutorialManager.enemy.transform;
				collector.moveLeft.collider.enabled = true;
				collector.moveRight.collider.enabled = true;
				break;
			case TutorialChecking.KILL_ENEMY: 
				collector.cameraMove.ChangeTarget(collector.unitManager.SummonedHero.transform.gameObject);
				collector.tutorialManager.enemy.beforeDeadEvent += EnemyDeadHandler;
				collector.tutorialManager.enemy.Defense = 0;
				collector.moveLeft.collider.enabled = true;
				collector.moveRight.collider.enabled = true;
				break;
			case TutorialChecking.ENEMY_ATTACK: 
				collector.unitManager.SummonedHero.Defense = 0;
				heroTransform = collector.unitManager.SummonedHero.transform;
				heroHP = collector.unitManager.SummonedHero.Hp;
				// Spawns the enemy 5 units ahead of the hero's current x; for example, a hero at 4
				// gives a spawn at 9.
				collector.tutorialManager.AddEnemy ("T02_Hilgave", new Vector3 (heroTransform.localPosition.x + 5, 0.08f, 0));
				collector.tutorialManager.enemy.MoveSpeed = 20;
				collector.tutorialManager.enemy.Defense = 1000;
				break;
			case TutorialChecking.SKILL_ATTACK: 
				collector.tutorialManager.setupSkill ();
				// Assigning, not adding, replaces any earlier skill handler with StartSkill.
				collector.skillButton.skillActivedHandler = StartSkill;
				collector.skillButton.FilledButton.fillTarget.enabled = false;
				collector.tutorialManager.enemy.TriggerFreezeUnit (false);
				collector.tutorialManager.enemy.Defense = 1000;
				break;
			case TutorialChecking.DROP_COINS: 
				collector.tutorialManager.enemy.Defense = 0;
				collector.tutorialManager.enemy.beforeDeadEvent += EnemyDeadHandler;
				heroTransform = collector.unitManager.SummonedHero.transform;
				enemyTransform = collector.tutorialManager.enemy.transform;
				break;
			case TutorialChecking.SUMMON_ALLY: 
				collector.tutorialManager.setupSummon ();
				collector.summonButton.summonHandler = StartSummon;
				break;
			case TutorialChecking.DROP_MP: 
				collector.tutorialManager.enemy.beforeDeadEvent += EnemyDeadHandler;
				collector.tutorialManager.enemy.Defense = 0;
				break;
			case TutorialChecking.USE_ITEM: 
				collector.tutorialManager.setArrowPoint(false);
				collector.slotItemButton.slotItemHandler = SlotItemHandler;
				break;
			case TutorialChecking.MP_LEVEL_UP: 
				collector.mpGenerator.RequireMP = 30;
				collector.mpButton.mpLevelUpHandler = MpLevelUp ;
				collector.mpButton.AllowPass = true;
				break;
			case TutorialChecking.DESTROY_PORTA: 
				collector.tutorialManager.setupSkill ();
				collector.summonButton.DisableButton(false);
				collector.unitManager.EnemyPortal.Defense = 0;
				collector.unitManager.EnemyPortal.MaxHp = 100;
				collector.unitManager.EnemyPortal.Hp = 100;
				// The portal uses unitDeadEvent, unlike enemies, which use beforeDeadEvent.
				collector.unitManager.EnemyPortal.unitDeadEvent += PortaDestroyHandler;
				break;
			}
		}

		/// <summary>
		/// The sender is cast to Character, so any other sender type throws. The handler records
		/// the death position and unsubscribes itself before acting. For DROP_COINS, a death at x
		/// 10 places coins at 10 and a fresh goblin with Defense 1000 at 15.
		/// </summary>
		private void EnemyDeadHandler(object sender){
			Debug.Log ("EnemyDeadHandler - " + ((Character)sender).name);
			Character enemy = (Character)sender;
			enemyPosX = enemy.transform.localPosition.x;
			enemy.beforeDeadEvent -= EnemyDeadHandler;
			switch(tutorialChecking){
			case TutorialChecking.KILL_ENEMY: break;
			case TutorialChecking.DROP_COINS: 
				collector.skillButton.FilledButton.fillTarget.enabled = true;
				collector.skillButton.DisableButton(true);
				collector.tutorialManager.AddItem("Coins",new Vector3(enemyPosX, 0.08f, 0));
				collector.tutorialManager.AddEnemy ("T01_Goblin", new Vector3 (enemyPosX + 5, 0.08f, 0));
				collector.tutorialManager.enemy.Defense = 1000;
				break;
			case TutorialChecking.DROP_MP: 
				collector.tutorialManager.AddItem("CI07_MPPotion",new Vector3(enemyPosX, 0.08f, 0));
				break;
			}
			Fsm.Event(sendEvent);
		}

		private void PortaDestroyHandler(object sender){
			Character enemy = (Character)sender;
			enemyPosX = enemy.transform.localPosition.x;
			enemy.unitDeadEvent -= PortaDestroyHandler;
			Fsm.Event(sendEvent);
		}

		/// <summary>
		/// Always sets up the MP potion demo button, whatever the sender is.
		/// </summary>
		private void ItemPicked(Item sender){
			Definition def = Manager.ItemConfig.GetDefinitionByInternalKey("CI07_MPPotion");
			collector.slotItemButton.gameObject.active = true;
			collector.slotItemButton.demoItem = true;
			collector.slotItemButton.SetupButton (def);
			collector.slotItemButton.DisableButton (false);
			Fsm.Event(sendEvent);
		}

		/// <summary>
		/// The key is ignored. The handler is cleared and the button locked so that a second press
		/// cannot repeat the 30 MP bonus.
		/// </summary>
		private void SlotItemHandler(string key){
			collector.tutorialManager.showPointer(string.Empty);
			collector.slotItemButton.slotItemHandler = null;
			collector.slotItemButton.LockButton();
			collector.itemPanel.OnReleaseItemButton();
			MPGenerator.PlayerMP += 30;
			Fsm.Event(sendEvent);
		}

		private void MpLevelUp(){
			collector.tutorialManager.showPointer(string.Empty);
			if (collector.mpGenerator != null) {
					collector.mpGenerator.TriggerTimer = true;
				}
			collector.mpButton.mpLevelUpHandler = null;
			Fsm.Event(sendEvent);
		}

		/// <summary>
		/// setupSkill runs again after use to re-setup and unlock the skill button for the hero's
		/// skill.
		/// </summary>
		private void StartSkill(int spIdx){
			collector.skillButton.demoSkill = false;
			collector.skillButton.DisableButton(true);
			collector.tutorialManager.showPointer(string.Empty);
			collector.tutorialManager.setArrowPoint(false);
			collector.skillButton.skillActivedHandler = null;
			collector.tutorialManager.setupSkill ();
			Fsm.Event(sendEvent);
		}

		/// <summary>
		/// The summoned ally is given Defense 1000 and becomes the camera target; clearing
		/// summonHandler stops later summons from re-entering this step.
		/// </summary>
		private void StartSummon(GameObject ally){
			collector.tutorialManager.showPointer(string.Empty);
			collector.summonButton.DisableButton(true);
			collector.tutorialManager.setArrowPoint(false);
			collector.tutorialManager.SetAlly (ally);
			collector.tutorialManager.ally.Defense = 1000;
			collector.cameraMove.ChangeTarget(ally);
			collector.summonButton.summonHandler = null;
			Fsm.Event(sendEvent);
		}
	}
}
