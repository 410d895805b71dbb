// The host's part that the tests share: the Manager object as the example lays out its prefab, on a fresh engine
// and game server.
using System;
using System.Reflection;
using ExitGames.Client.Photon.LoadBalancing;
using HutongGames.PlayMaker;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Layout
{
	/// <summary>
	/// What an item's FSM does on "Item/HERO_PICKED": the picked item fades out.
	/// </summary>
	public class FadeOutItem : FsmStateAction
	{
		public override void OnEnter()
		{
			Fsm.GetOwnerDefaultTarget(null).GetComponent<Item>().FadeOut();
		}
	}

	/// <summary>
	/// The Manager prefab and the start's scenes as the example lays them out, on a fresh engine and game server.
	/// </summary>
	public static void Start()
	{
		Host.Reset();
		GameServer.Reset();
		global::Manager.PhotonNetworkManager = new PhotonNetworkManager();
		Program.LayOutStart();
	}

	/// <summary>
	/// The Manager prefab instantiated in a scene other than InitScene, so Manager.Awake starts nothing.
	/// </summary>
	public static void Manager()
	{
		Start();
		Host.BeginLayout();
		Object.Instantiate(Resources.Load("Prefabs/Core/Manager")).name = "Manager";
		Host.EndLayout();
	}

	/// <summary>
	/// A new object under the parent (a root without one).
	/// </summary>
	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		return go;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	/// <summary>
	/// Sets a serialized field, declared on the class or a base class, as the engine's inspector does.
	/// </summary>
	public static void Set(object target, string field, object value)
	{
		const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		Type type = target.GetType();
		while (type.GetField(field, fields) == null)
			type = type.BaseType;
		type.GetField(field, fields).SetValue(target, value);
	}

	/// <summary>
	/// A tap, as NGUI sends it to the touched object.
	/// </summary>
	public static void Tap(GameObject button)
	{
		button.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		button.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		button.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
	}

	public static void Tap(Component button)
	{
		Tap(button.gameObject);
	}

	/// <summary>
	/// The component on the active object of that name.
	/// </summary>
	public static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	public static void Tap(string name)
	{
		Tap(GameObject.Find(name));
	}
}
