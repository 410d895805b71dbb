/*
 * Shows PvP energy: each frame the label gets the time to the next point as mm:ss, or "MAX" at the
 * maximum, and the sprite fill follows points over the maximum.
 */
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
    [SerializeField]
    UIFilledSprite energySprite = null;
    [SerializeField]
    UILabel timeText = null;

    // Use this for initialization
    public void Start()
    {
        timeText.text = Manager.NetworkEventManager.GetNextPvpRemainTime().ToString();
    }

    // Update is called once per frame
    public void Update()
    {
        if(Manager.UserProfileManager.PvpPoint != UserProfileManager.PVP_POINT_MAX)
        {
            timeText.text = FormatTime(Manager.NetworkEventManager.GetNextPvpRemainTime());
        }
        else
        {
            timeText.text = "MAX";
        }
        energySprite.fillAmount = Manager.UserProfileManager.PvpPoint / UserProfileManager.PVP_POINT_MAX;
    }

    string FormatTime(int second)
    {
        // Example: 125 seconds gives 2 and 5, formatted as "02:05".
        int min = second/60;
        int sec = second%60;

        return min.ToString("00") + ":" + sec.ToString("00");
    }
}
