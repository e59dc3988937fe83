using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Component that handles a toggle button which displays a given main view.
/// </summary>
public class MenuToggle : MonoBehaviour, IEventSystemHandler
{
    /// <summary>
    /// The main view to be opened by this toggle.
    /// </summary>
    [Tooltip("The main view to be opened by this toggle.")]
    public MainMenu.MainViews openedView;

	/// <summary>
	/// Reference to this GO's toggle component
	/// </summary>
	private Toggle toggle;

	// Use this for initialization
	protected void Start ()
	{
		//if toggle has not been set, try to get it
		if (!toggle)
		{
			// A toggle on the same GameObject is used. Without one, no listener is added and the
			// component does nothing.
			toggle = gameObject.GetComponent<Toggle>();
		}

		if (toggle)
		{
			//add listener to toggle's value change
            toggle.onValueChanged.AddListener(ToggleValueChanged);
		}
	}
	
	/// <summary>
	/// Called when the toggle inside this menu entry is enabled or disabled after the value of its UI control was updated.
	/// </summary>
	/// <param name="enabled">If <c>true</c> then toggle is enabled, and view should be updated.</param>
	public void ToggleValueChanged(bool enabled)
	{
		// Turning the toggle off is ignored. Only the toggle being switched on selects a view, so
		// each switch selects once.
		if (enabled)
		{
            MainMenu.instance.SelectPanelView(openedView);
		}
	}
}
