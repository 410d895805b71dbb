// Tests of the start: the first scene, the policy's agreement through the Loading scene, and the popup stack.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Layout;

public class StartTests
{
	// The Policy scene: the panel with its two texts in a table and its agree button.
	private static void LayOutPolicy()
	{
		// The panel sits at the root of the Policy scene. The labels sit inside the table, and the
		// agree button is a direct child of the panel.
		PolicyPanel panel = new GameObject("PolicyPanel").AddComponent<PolicyPanel>();
		UITable table = Child(panel.gameObject, "Table").AddComponent<UITable>();
		Set(panel, "lableTable", table);
		Set(panel, "contentEngLable", Child(table.gameObject, "English").AddComponent<UILabel>());
		Set(panel, "contentKorLable", Child(table.gameObject, "Korean").AddComponent<UILabel>());
		Set(panel, "argeeButton", Child(panel.gameObject, "AgreeButton").AddComponent<UIButtonEventDispatcher>());
	}

	// A scene with PopupRoot preloading the message popup prefab, and the Manager with its PopupManager.
	private static void LayOutPopups()
	{
		// Only the Host is reset here, with no InitScene load; the scene is built by hand.
		Host.Reset();
		Host.BeginLayout();
		GameObject popup = new GameObject("MessagePopup");
		popup.AddComponent<UIPanel>();
		MessagePopup controller = popup.AddComponent<MessagePopup>();
		Set(controller, "screenPlane", Child(popup, "ScreenPlane").AddComponent<UISprite>());
		GameObject body = Child(popup, "Body");
		// The bounce tween starts disabled and is handed to the controller as its animation
		// object.
		TweenScaleWithBounce bounce = body.AddComponent<TweenScaleWithBounce>();
		bounce.enabled = false;
		Set(controller, "animationObject", bounce);
		// The OK button sits under Body rather than on the popup itself, so the test finds it with
		// GetComponentInChildren.
		Child(body, "OKButton").AddComponent<PopupConfirm>().popController = controller;
		// Registered under the object's name, the same name PopupRoot's preload list supplies.
		Host.RegisterPrefab(PopupManager.POPUP_RESOURCE_PATH + "MessagePopup", popup);
		new GameObject(PopupManager.POPUP_ROOT_NAME).AddComponent<PopupRoot>().preloadPopupList = new PopupController[] { controller };
		GameObject manager = new GameObject("Manager");
		// Only a Manager and a PopupManager are present, so the popup tests depend on no other
		// manager.
		manager.AddComponent<Manager>();
		manager.AddComponent<PopupManager>();
		Host.EndLayout();
	}

	private static Definition Message()
	{
		// The popup type is given as the enum's integer written as text.
		Definition def = new Definition(((int)PopupType.Massage).ToString());
		def.AttributeMap["Message"] = "Hello";
		return def;
	}

	[Fact]
	public void TheFirstStartRestoresTheProfilesAndOpensThePolicy()
	{
		Layout.Start();
		Application.LoadLevel("InitScene");
		Host.Run(1f);

		Assert.Equal("Policy", Application.loadedLevelName);
		// With the policy not yet agreed, a first start goes from InitScene to the Policy level.
		Assert.Equal(Scene.PrivacyPolicy, Manager.SceneManager.CurrentScene);
		UserProfileManager profiles = Manager.UserProfileManager;
		foreach (string hero in new string[] { "Hero1", "Hero2", "Hero3" })
		{
			// Each hero's restored profile holds "1" under the hero name key and under its current
			// dungeon key.
			Assert.Equal("1", profiles.GetKeyPairConfig(hero + "_" + hero));
			Assert.Equal("1", profiles.GetKeyPairConfig(hero + "_" + UserProfileManager.KEY_CURRENT_DUNGEON));
		}
		Assert.Equal("0", profiles.GetKeyPairConfig(UserProfileManager.KEY_PVP_WIN));
		Assert.False(profiles.ArgeePolicy);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AgreeingToThePolicySavesItAndGoesThroughLoadingToTheMainMenu()
	{
		Layout.Start();
		// The Policy builder supplies the AgreeButton that the test taps.
		Host.RegisterScene("Policy", LayOutPolicy);
		Application.LoadLevel("InitScene");
		Host.Run(2f);

		Tap(GameObject.Find("AgreeButton"));
		Assert.True(Manager.UserProfileManager.ArgeePolicy);
		List<string> scenes = new List<string> { Application.loadedLevelName };
		// 150 steps of 0.02 s make 3 seconds of play.
		for (int i = 0; i < 150; i++)
		{
			Host.Step(0.02f);
			if (scenes[scenes.Count - 1] != Application.loadedLevelName)
				scenes.Add(Application.loadedLevelName);
		}
		Assert.Equal(new string[] { "Policy", "Loading", "MainMenu" }, scenes);
		// Once the fade has ended, the screen plane clone is inactive.
		Assert.False(Manager.PanelManager.ScreenPlaneClone.active);

		// The fade-out has ended, so the next changes fade in again and reach their scenes.
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UserProfile);
		Host.Run(3f);
		Assert.Equal("UserProfile", Application.loadedLevelName);
		// Back from UserProfile returns to MainMenu.
		Manager.SceneManager.OnClickBack();
		Host.Run(3f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.False(Manager.PanelManager.ScreenPlaneClone.active);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AStartAfterThePolicyWasAgreedKeepsTheSavedProfilesAndOpensTheMainMenu()
	{
		string saved = System.IO.Path.GetTempFileName();
		Layout.Start();
		// Both starts use the same prefs file, so the second one reads what the first one saved.
		Host.PrefsFile = saved;
		Application.LoadLevel("InitScene");
		Host.Run(1f);
		// With the policy agreed, the second start skips the Policy scene.
		Manager.UserProfileManager.ArgeePolicy = true;
		// This changes the saved coin total, so the restarted profile can be compared with it.
		Manager.UpgradeManager.Purchase(BuyUnit.Coins, -50);
		int coins = Manager.UserProfileManager.GetSelectedProfile().Coins;

		// The next start reads what the first one saved.
		Layout.Start();
		Host.PrefsFile = saved;
		Application.LoadLevel("InitScene");
		Host.Run(1f);
		// The file is deleted only after the second start has read it.
		System.IO.File.Delete(saved);

		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(coins, Manager.UserProfileManager.GetSelectedProfile().Coins);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AMessagePopupAnswersConfirmToItsHandlerAndCloses()
	{
		LayOutPopups();
		List<PopupResponse> answers = new List<PopupResponse>();
		// answers.Add serves as the handler, so every response the popup sends is recorded in
		// order.
		PopupController shown = Manager.PopupManager.ShowPopup(answers.Add, Message());
		Host.Run(1.5f);
		Assert.True(Manager.PopupManager.IsShowing);

		Tap(shown.GetComponentInChildren<PopupConfirm>().gameObject);
		Host.Run(1.5f);
		// The handler hears the show finish, then the confirm, then the hide finish.
		Assert.Equal(new PopupResponse[] { PopupResponse.FinishShow, PopupResponse.Confirm, PopupResponse.FinishHide }, answers);
		Assert.Equal(0, Manager.PopupManager.NumOfPopupOnTop());
		// The destroyed popup compares equal to null through the engine's == operator, which
		// Assert.Null does not use.
		Assert.True(shown == null);
	}

	[Fact]
	public void ASecondPopupIsRefusedWhileTheFirstIsStillAnimating()
	{
		LayOutPopups();
		PopupController first = Manager.PopupManager.ShowPopup(null, Message());
		Assert.NotNull(first);
		// While the first popup is still animating, a second request returns null.
		Assert.Null(Manager.PopupManager.ShowPopup(null, Message()));

		// After 1.5 s the first popup has finished animating, and a new one is accepted and
		// stacked on it.
		Host.Run(1.5f);
		PopupController second = Manager.PopupManager.ShowPopup(null, Message());
		Assert.NotNull(second);
		Assert.Equal(2, Manager.PopupManager.NumOfPopupOnTop());
		// The newer popup sits at a lower z than the first.
		Assert.True(second.transform.localPosition.z < first.transform.localPosition.z);
	}
}
