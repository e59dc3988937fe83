/*
 * Scene component for one unit. CreateForUnit reuses a pooled object or instantiates a prefab,
 * then Init links the view and the unit both ways and applies owner colours and the level label.
 */
using UnityEngine;

/// <summary>
/// Unit view, i.e. the class for the prefabs of all units.
/// Base class for all unit views. Contains fields to be used by child units for hooking up.
/// </summary>
public class UnitView : MonoBehaviour {

    private Unit unit;
    public GameObject deadEffect;
    [Tooltip("The base unit renderer")]
    public SpriteRenderer unitRenderer;
    [Tooltip("Colored in the player's primary color.")]
    public SpriteRenderer playerMask;
    [Tooltip("Shows the unit level. Should contain a text element which actually shows the level.")]
    public GameObject unitLevelMarker;
    [Tooltip("If true, the unit sprite itself is colorized in the player's color.")]
    public bool colorizeUnitRenderer;

    public void Init(Unit unit, int ownerID) {
        // The back-link lets MapView see that this unit already has a view.
        unit.UnitView = this;
        this.unit = unit;
        Player player = GameStateManager.instance.gameState.GetPlayerByID(ownerID);
        // An unknown owner leaves the prefab's colours as they are.
        if (player != null) {
            if (colorizeUnitRenderer) {
                unitRenderer.color = player.ColorDesaturated;
            }
            // Unity object checks are false for unassigned or destroyed objects, so the optional
            // parts can be left empty on a prefab.
            if (playerMask) {
                playerMask.color = player.Color;
            }
        } 
        
        if (unitLevelMarker) {
            // A UI Text is preferred; a TextMesh is the fallback.
            UnityEngine.UI.Text text = unitLevelMarker.GetComponentInChildren<UnityEngine.UI.Text>();
            if (text) {
                text.text = "" + unit.Level;
            } else {
                TextMesh textMesh = unitLevelMarker.GetComponentInChildren<TextMesh>();
                if (textMesh) {
                    textMesh.text = "" + unit.Level;
                }
            }
            
        }
    }

    public Unit Unit {
        get { return unit; }
    }

    /// <summary>
    /// Create (or pull from pool) a new unit view for the given unit.
    /// </summary>
    /// <returns>The new UnitView added to that GameObject.</returns>
	public static UnitView CreateForUnit(Unit unit, int ownerID) {
        // Pooled objects are also passed through Init, so a reused view takes on the new unit and
        // its owner.
        GameObject go = GameStateManager.instance.PullFromUnitPool(unit, ownerID);
        if (go == null)
        {
            // When both colour prefabs are set, the local player's units get the blue one and
            // every other owner's, or all units when there is no local controller, get the red
            // one; otherwise the single prefab is used.
            if (unit.UnitClass.UnitPrefabBlue != null && unit.UnitClass.UnitPrefabRed != null)
            {
                if (InputController.instance.localPlayerController != null && InputController.instance.localPlayerController.PlayerID == ownerID)
                {
                    go = GameObject.Instantiate(unit.UnitClass.UnitPrefabBlue.gameObject);
                }
                else
                {
                    go = GameObject.Instantiate(unit.UnitClass.UnitPrefabRed.gameObject);
                }
            }
            else
            {
                go = GameObject.Instantiate(unit.UnitClass.UnitPrefab.gameObject);
            }

            // Counts only fresh instantiations, not pool reuse.
            GameStateManager.instance.newPooledObjectCount++;
        }
        
        // The chosen object must carry a UnitView component.
        UnitView view = go.GetComponent<UnitView>();
        view.Init(unit, ownerID);
        return view;
    }

}
