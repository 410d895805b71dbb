/*
 * Support upgrade button that keeps the shared upgrade button setup and refresh behaviour
 * unchanged.
 */
using UnityEngine;


public class UpgradeSupportButton : UpgradeButton
{
    public override void SetupButton(UIPanel buttonOwner, PurchaseType type, Configuration config, Definition def, int currentLevel)
    {
        base.SetupButton(buttonOwner, type, config, def, currentLevel);
    }

    public override void RefreshButton()
    {
        base.RefreshButton();
       
    }
}
