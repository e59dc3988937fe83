/*
 * Shows or hides the arena view by switching its game object on or off; hiding always returns
 * true.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArenaPanel : MainMenu.MainViewPanel 
{
    public override void OnViewShown()
    {
        gameObject.SetActive(true);
    }

    public override bool OnViewHidden()
    {
        gameObject.SetActive(false);
        return true;
    }
}
