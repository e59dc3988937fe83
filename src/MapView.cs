/*
 * Builds the map's visuals once the game map is ready, then moves and animates the unit sprites
 * every frame. Update calls InitMap on each frame until GameStateManager returns an initialized
 * GameMap. InitMap then spawns one ConnectionView per connection, rebuilds a CityView under every
 * child City, sets initialized and hides the loading screen. From then on, UpdateUnits passes
 * every segment stack and city stack to UpdateUnitStack. That method creates views on demand and
 * eases each one toward the slot CalculateUnitPosition gives it. Reinitialize clears the flag, so
 * the next Update builds everything again.
 */
using System.Collections.Generic;
using TrueSync;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map is composed of connections between cities. Every such connection
/// is represented by a prefab: the ConnectionView.
/// </summary>
public class MapView : MonoBehaviour {
    /// <summary>
    /// The connection view prefab.
    /// </summary>
    public ConnectionView connectionPrefab;
    public CityView cityPrefab;
    /// <summary>
    /// Created by InitMap. Reinitialize reads it only while initialized is true, so it is never
    /// read before it exists.
    /// </summary>
    private List<ConnectionView> connections;
    private bool initialized;
    /// <summary>
    /// Receives every unit for which CreateUnitView builds a view.
    /// </summary>
    private List<Unit> activeUnits = new List<Unit>();

    /// <summary>
    /// The two checks are separate ifs rather than an else, so the frame on which InitMap succeeds
    /// also positions units.
    /// </summary>
    void Update() {
        if (!initialized) {
            InitMap();
        }
        if (initialized) {
            UpdateUnits();
        }
    }

    public void Reinitialize() {
        if (!initialized) {
            return;
        }
        // Only connection views are destroyed here; city views are replaced when InitMap clears
        // each City's children on the next build.
        foreach (ConnectionView conn in connections) {
            GameObject.Destroy(conn.gameObject);
        }

        initialized = false;
    }

    private void InitMap() {
        GameMap map = GameStateManager.GetMap();
        // If the map is missing or not ready, nothing is built and initialized stays false, so
        // Update tries again next frame.
        if (map != null && map.Initialized) {
            connections = new List<ConnectionView>();
            foreach (Connection conn in map.GetConnections()) {
                GameObject objView = Instantiate(connectionPrefab.gameObject);
                ConnectionView connView = objView.GetComponent<ConnectionView>();
                connView.SetConnection(conn);
                objView.transform.SetParent(gameObject.transform);
                connections.Add(connView);
            }

            int localPlayerID = InputController.instance.localPlayerController.player.PlayerID;
            // Cities come from this object's children in the scene hierarchy, not from the
            // GameMap.
            City[] cities = gameObject.transform.GetComponentsInChildren<City>();
            foreach (City city in cities) {
                // Clearing the city's children first keeps a rebuild from leaving a second
                // CityView under the same city.
                Utils.DestroyAllChildren(city.gameObject);
                GameObject objView = Instantiate(cityPrefab.gameObject);
                CityView view = objView.GetComponent<CityView>();
                view.AssignedCity = city;
                objView.transform.SetParent(city.gameObject.transform, false);

                objView.transform.position = city.gameObject.transform.position;
                // The view prefab's collider is removed and a 0.5-radius sphere is put on the City
                // object itself, so hits land on the object that carries the City component.
                SphereCollider viewCollider = objView.GetComponent<SphereCollider>();
                Destroy(viewCollider);
                city.gameObject.AddComponent<SphereCollider>();
                SphereCollider cityCollider = city.gameObject.GetComponent<SphereCollider>();
                cityCollider.radius = .5f;

                if (city.OwnerID == localPlayerID) {
                    view.HighlightPing();
                }
            }

            initialized = true;
            LoadingScreen.Instance.HideLoadingScreen();
        }
    }

    private void UpdateUnits() {
        GameMap map = GameStateManager.GetMap();
        if (map.Initialized) {
            foreach (Connection conn in map.GetConnections()) {
                // Segments of connections that are not yet initialized are skipped this frame.
                if (!conn.IsInitialized()) {
                    continue;
                }
                foreach (Segment segment in conn.Segments) {
                    UpdateUnitStack(segment);
                }
            }
            foreach (City city in map.GetCities()) {
                UpdateUnitStack(city.Stack);
            }
        }
    }

    private UnitView CreateUnitView(Unit unit, int ownerID) {
        activeUnits.Add(unit);
        UnitView unitView = UnitView.CreateForUnit(unit, ownerID);
        unitView.gameObject.transform.SetParent(gameObject.transform, true);
        return unitView;
    }
    
    private void UpdateUnitStack(UnitStack unitStack) {
        if (unitStack == null || unitStack.Units == null) {
            Debug.Log("MapView: Update called on null unit stack");
            return;
        }

        // The index is the unit's slot in the stack's layout, so the order of Units decides where
        // each view stands.
        int index = 0;
        foreach (Unit unit in unitStack.Units) {
            Vector3 targetPosition = CalculateUnitPosition(unit, index);
            UnitView unitView = unit.UnitView;
            if (unitView == null) {
                unitView = CreateUnitView(unit, unitStack.OwnerID);
                // A new view is snapped to its stack's position, so it walks from there rather
                // than from the scene origin.
                unitView.transform.position = unit.Stack.Position;
            }
            Vector3 moveVector = targetPosition - unitView.transform.position;
            bool isAttacking = unit.IsAttacking;
            bool isMoving = moveVector.magnitude > 0.1f;
            Animator anim = unit.UnitView.gameObject.GetComponent<Animator>();
            // Exactly one flag is true: shoot while attacking, walk while more than 0.1 units from
            // the slot, otherwise idle.
            anim.SetBool("walk", !isAttacking && isMoving);
            anim.SetBool("shoot", isAttacking);
            anim.SetBool("idle", (!isMoving) && (!isAttacking));
            float direction = CalculateUnitDirection(unit, moveVector);

            // The angle in degrees is divided by 360 to fit the animator's 0–1 parameter.
            unitView.gameObject.GetComponent<Animator>().SetFloat("direction", direction / 360f);
            // The Lerp factor is 0.1 × remaining distance × unit speed × time scale, and Lerp
            // clamps it to 1; e.g. distance 2, speed 1, scale 1 gives 0.2, so the view covers 0.4
            // units this frame and less on the next.
            unitView.transform.position = Vector3.Lerp(unitView.transform.position, targetPosition, 0.1f * Vector3.Distance(unitView.transform.position, targetPosition) * (float) unit.Speed * Utils.TimeScale);
            index++;
        }
    }

    /// <summary>
    /// Faces the attack target first, then the movement target, else the view's own remaining move
    /// vector, all measured on the ground plane (x, z).
    /// </summary>
    protected float CalculateUnitDirection(Unit unit, Vector3 moveVector) {
        Vector3 direction;
        if (unit.IsAttacking) {
            direction = unit.AttackTarget.Position - unit.Stack.Position;
        } else if (unit.IsMoving) {
            direction = unit.MovementTarget.Position - unit.Stack.Position;
        } else {
            direction = moveVector;
        }

        if (direction.magnitude > 0) {
            Vector2 moveDirection = new Vector2(direction.x, direction.z);
            Vector2 forward = new Vector2(0, 1);

            float angle = Vector2.Angle(forward, moveDirection);
            // The cross product's z equals minus the x of the direction, so leftward directions
            // are mirrored into 180–360; e.g. (1,0) stays 90, (-1,0) becomes 270.
            if (Vector3.Cross(forward, moveDirection).z > 0)
                angle = 360 - angle;

            // Offsets the angle for the animator's facing; e.g. straight ahead, 0, becomes 195,
            // and 270 becomes 465, which wraps to 105.
            angle += 195;
            if (angle > 360) {
                angle -= 360;
            }
            return angle;
        } else {
            // With a zero direction, nothing can be measured, so the value is read back from the
            // unit's Animator.
            return unit.UnitView.gameObject.GetComponent<Animator>().GetFloat("direction");
        }
    }
    
    protected Vector3 CalculateUnitPosition(Unit unit, int unitIndex) {
        Vector3 positionOffset = Vector3.zero;
        UnitStack stack = unit.Stack;
        int numUnits = stack.NumUnits();
        if (!stack.IsInCity) {
            // On a connection, units fan over a half circle of radius 0.15, spaced 180/n degrees;
            // e.g. three units sit at 0°, 60° and 120°.
            if (numUnits > 1) {
                float unitDistance = 0.15f;
                float rotation = (180f / numUnits) * unitIndex;
                positionOffset = Quaternion.Euler(0, rotation, 0) * (Vector3.forward * unitDistance);
            } else {
                // place unit in the middle
            }
        } else {
            // In a city, units ring the centre at half a segment length, starting at 180° and
            // spaced 360/n. With 12 or more units, indices not divisible by 3 move out a further
            // quarter segment length, so two of every three stand on an outer ring.
            float unitDistance = Mod.Instance.SegmentLength.AsFloat()/2;
            
            if (numUnits >= 12 && unitIndex % 3 != 0)
                unitDistance += Mod.Instance.SegmentLength.AsFloat()/4;
            
            float rotation = 180 + (360f/numUnits)*unitIndex;
            positionOffset = Quaternion.Euler(0, rotation, 0) * (Vector3.forward * unitDistance);
        }
        if (!stack.IsInCity && unit.MovementTarget != null) {
            int connDir = stack.Connection.GetDirection(unit.Target.City);
            // The shift is the vector to the movement target × direction × progress × 0.5, so when
            // direction × progress reaches 1 the view stands halfway to its movement target.
            positionOffset += (unit.MovementTarget.Position - stack.Position) * (connDir * unit.MovementProgress.AsFloat() * .5f);
        }
        return stack.Position + positionOffset;
            
    }

    public List<City> GetCities() {
        // Uses Unity's default lookup, so only active City components on this object and its
        // children are listed.
        City[] cityComponents = GetComponentsInChildren<City>();
        List<City> list = new List<City>();
        for (int i = 0; i < cityComponents.Length; i++) {
            list.Add(cityComponents[i]);
        }
        return list;
    }
}
