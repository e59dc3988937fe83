/*
 * Shows the local player's action points as a truncated integer and as a bar filled by their share
 * of the mod's maximum, once the input controller and player exist. The first instance to start
 * becomes the shared instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyBarView : MonoBehaviour
{
    public static EnergyBarView instance;

    public Text remainingEnergyText;

    public Image energyBarFillImage;

    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    private void Update()
    {
        if (InputController.instance != null && InputController.instance.localPlayerController != null && InputController.instance.localPlayerController.player != null)
        {
            remainingEnergyText.text = (int)InputController.instance.localPlayerController.player.ActionPoints + string.Empty;
            energyBarFillImage.fillAmount = (InputController.instance.localPlayerController.player.ActionPoints / Mod.Instance.MaximumActionPoint).AsFloat();
        }
    }
}
