/*
 * Shows the gem shop, with one entry per gem package from the package configuration. A free-gems
 * area is enabled only when offers are available, and the shop's own background music plays while
 * it is open. Show and Hide run through the bounce tween, and FinishHide destroys the object and
 * restores the previous music.
 */
using UnityEngine;
using System.Collections;

public class ShopPopup : PopupController
{
	[SerializeField] UISprite				screenPlane		= null;	
	[SerializeField] UILabel				message	= null;
	[SerializeField] TweenScaleWithBounce	animationObject = null;
	
	[SerializeField] UITable				packageTable = null;
	[SerializeField] ShopPackage			shopPackage		= null;
	
	[SerializeField] AudioClip				audioClip = null;
	[SerializeField] UILabel				transferCoin;
	[SerializeField] UILabel				transferGem;
	[SerializeField] UIPanel				freeGemsPanel = null;
	[SerializeField] Collider				freeGemsCollider = null;

	AudioSource	playingClip;
	int transferCoinsNum = 1;
	int transferRate = 100;

	public override PopupType GetPopupType()
	{
		return PopupType.Shop;
	}

	public override void SetupPopUp (PopupHandler pHandler, Definition pDef)
	{
		// Forwards with no configuration or definition; the three-argument overload reads neither,
		// so the shop's contents come only from the package configuration.
		SetupPopUp(pHandler, null, null);
	}
	
	public override void SetupPopUp (PopupHandler pHandler, Configuration pConfig, Definition pDef)
	{
		responseHandler = pHandler;
		
		ArrayList packageList;
		
		packageList	= Manager.PackageConfig.GetGemPackageList();

		ShopPackage shopItem;
		foreach (Definition def in packageList)
		{
			shopItem = (ShopPackage)Instantiate(shopPackage);
			Transform t = shopItem.gameObject.transform;
			// Each package is parented under the table with unit scale and zero offset before
			// SetupPackage fills it from its definition.
			t.parent = packageTable.transform;
			t.localScale = Vector3.one;
			t.localPosition = Vector3.zero;
			shopItem.SetupPackage(def);
		}

		// Panel and collider are toggled together, so without offers the free-gems area neither
		// shows nor receives clicks.
		if (Manager.M2Wrapper.HasOffers())
		{
			freeGemsPanel.enabled = true;
			freeGemsCollider.enabled = true;
		}
		else
		{
			freeGemsPanel.enabled = false;
			freeGemsCollider.enabled = false;
		}
		isReady = true;
	}

	public override void Show ()
	{
		screenPlane.enabled = false;
		screenPlane.gameObject.active = true;
		isShowing = true;
		isReady = false;
		
		if (animationObject)
		{
			animationObject.eventReceiver = gameObject;
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			animationObject.Reset();
			animationObject.enabled = true;
		}
		else
		{
			OnShowAnimationEnd();
		}
	}
	
	public override void Hide ()
	{
		screenPlane.enabled = false;
		isReady = false;
		
		if (animationObject)
		{
			animationObject.eventReceiver = gameObject;
			animationObject.callWhenFinished = "OnHideAnimationEnd";
			animationObject.reverseTween = true;
			animationObject.Reset();
			animationObject.enabled = true;
		}
		else
		{
			OnHideAnimationEnd();
		}
	}
	
	public override void FinishShow ()
	{
		screenPlane.enabled = true;
		base.FinishShow();
		if(audioClip)
		{
			// audioClip is swapped with the current background track: the shop clip starts playing
			// and the field then holds the previous track, which FinishHide plays again.
			AudioClip previousClip = Manager.Audio.SoundControl.BgmSound;
			Manager.Audio.PlayBackgroundMusic(audioClip);
			audioClip = previousClip;
		}
	}
	
	public override void FinishHide ()
	{
		GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active = false;
		
		base.FinishHide();
		// Destroy takes effect after the current frame, so the music call below still runs.
		Destroy(gameObject);
		
		Manager.Audio.PlayBackgroundMusic(audioClip);
	}
	
	public void FreeGemPressed()
	{
		Manager.M2Wrapper.ShowOffers();
	}
}
