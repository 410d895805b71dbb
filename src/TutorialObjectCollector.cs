/*
 * Fills the public fields with references into the running scene when FindObjects is called. It
 * can only run once GameCore, SkillControl, SummonControl and ItemControl exist and are active.
 * Every lookup is used as found, so a missing object gives a null or an empty array and the call
 * throws partway through, keeping only the fields already filled.
 */
using UnityEngine;

/// <summary>
/// TutorialManager sets tutorialManager; FindObjects fills the rest from the scene: the managers
/// and FSM on "GameCore", this object's tutorial FSM, the HUD controls, and the first item, skill and
/// summon buttons, which the tutorial sets up for its steps.
/// </summary>
public class TutorialObjectCollector : MonoBehaviour
{
	public TutorialManager tutorialManager;
	public GameObject gameCoreObject;
	public LevelManager levelManager;
	public UnitManager unitManager;
	public ItemManager itemManager;
	public WaveResolver waveResolver;
	public DropItemsManager dropItemsManager;
	public MPGenerator mpGenerator;
	public PlayMakerFSM coreFsm;
	public PlayMakerFSM tutorialFsm;
	public CameraMove cameraMove;
	public HeroControlButton moveLeft;
	public HeroControlButton moveRight;
	public MPButton mpButton;
	public SkillButton skillButton;
	public SummonButton summonButton;
	public SlotItemButton slotItemButton;
	public ItemPanel itemPanel;
	public InGameSwitchButton switchButton;
	public PauseButton pauseButton;

	public void FindObjects()
	{
		gameCoreObject = GameObject.Find("GameCore");
		levelManager = gameCoreObject.GetComponent<LevelManager>();
		unitManager = gameCoreObject.GetComponent<UnitManager>();
		itemManager = gameCoreObject.GetComponent<ItemManager>();
		waveResolver = gameCoreObject.GetComponent<WaveResolver>();
		dropItemsManager = gameCoreObject.GetComponent<DropItemsManager>();
		mpGenerator = gameCoreObject.GetComponent<MPGenerator>();
		coreFsm = gameCoreObject.GetComponent<PlayMakerFSM>();
		// Unlike coreFsm, tutorialFsm is the PlayMakerFSM on this object itself.
		tutorialFsm = GetComponent<PlayMakerFSM>();

		cameraMove = FindFirst<CameraMove>();
		mpButton = FindFirst<MPButton>();
		itemPanel = FindFirst<ItemPanel>();
		switchButton = FindFirst<InGameSwitchButton>();
		pauseButton = FindFirst<PauseButton>();
		foreach (HeroControlButton button in FindObjectsOfType(typeof(HeroControlButton)))
		{
			// When several buttons are on one side, the last one found wins.
			if (button.isLeftButton)
			{
				moveLeft = button;
			}
			else
			{
				moveRight = button;
			}
		}

		SkillButton[] skillButtons = GameObject.Find("SkillControl").GetComponentsInChildren<SkillButton>();
		// Sorting uses the buttons' own comparison, so the [0] below is the first in that order,
		// not the first child; SkillButton must be comparable for Array.Sort.
		System.Array.Sort(skillButtons);
		skillButton = skillButtons[0];
		// Summon buttons are not sorted, so this is the first in child order.
		summonButton = GameObject.Find("SummonControl").GetComponentsInChildren<SummonButton>()[0];
		SlotItemButton[] itemButtons = GameObject.Find("ItemControl").GetComponentsInChildren<SlotItemButton>();
		System.Array.Sort(itemButtons);
		slotItemButton = itemButtons[0];
	}

	private static T FindFirst<T>() where T : Object
	{
		// FindObjectsOfType returns only active objects, in no set order, so with several
		// instances the one that comes first is not fixed.
		return (T)FindObjectsOfType(typeof(T))[0];
	}
}
