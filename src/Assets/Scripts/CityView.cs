/*
 * Draws one city each frame from its game state. It follows the city's position, scales and tints
 * the background and hit point bar by owner and capacity, writes the unit count, and eases a
 * highlight fed by the input controller. Production and upgrades are mirrored into child renderers
 * by comparing cached copies with the city's current ones. AssignedCity must be set before
 * anything is drawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TrueSync;
using UnityEngine.EventSystems;

public class CityView : MonoBehaviour
{
    [SerializeField]
    private City city;
    [SerializeField]
    private Text nameLabel;
    [SerializeField]
    private CityProduction cityProductionPrefab;
    [SerializeField]
    private SpriteRenderer cityUpgradePrefab;
    [SerializeField]
    private Image cityBG;
    [SerializeField]
    private Image hpBar;
    [SerializeField]
    private Image hpBarBg;
    [SerializeField]
    private Image highlight;

    private CityProduction productionRenderer;
    /// <summary>
    /// Index-aligned with upgrades; an upgrade without a map sprite holds a null entry so both
    /// lists stay the same length.
    /// </summary>
    private List<SpriteRenderer> upgradeRenderers;

    private Production production;
    /// <summary>
    /// Last seen copy of city.Upgrades, compared entry by entry each frame.
    /// </summary>
    private List<CityUpgrade> upgrades;

    private bool highlighted = false;
    private bool initialized = false;
    /// <summary>
    /// Current highlight scale; it is eased toward a target each frame and shown only above 1.05.
    /// </summary>
    private float highlightMagnitude = 1.0f;

    // Use this for initialization
    void Start()
    {
        upgradeRenderers = new List<SpriteRenderer>();
        upgrades = new List<CityUpgrade>();
    }

    void Update()
    {
        if (city == null)
            return;

        gameObject.transform.position = city.gameObject.transform.position;

        UpdateProductionVisualization();
        UpdateUpgradeVisualization();

        // Update HP bar
        if (hpBar != null && city.Owner != null)
        {
            hpBar.color = city.Owner.Color;
            // Fill is the share of maximum hit points left; for example, 30 of 120 fills a
            // quarter.
            hpBar.fillAmount = (city.Hitpoints / city.MaxHitpoints).AsFloat();

            // The square root makes area rather than width follow the ratio: a maximum 4 times
            // Mod.Instance.CityHitPoints scales the bar by 2.
            Vector3 targetScaleHP = Vector3.one * Mathf.Sqrt((city.MaxHitpoints / Mod.Instance.CityHitPoints).AsFloat());
            targetScaleHP = Vector3.Lerp(hpBar.gameObject.transform.localScale, targetScaleHP, 0.1f * Utils.TimeScale);

            hpBar.gameObject.transform.localScale = targetScaleHP;
            hpBarBg.gameObject.transform.localScale = targetScaleHP;
        }

        if (cityBG)
        {
            // Update size -> size in relation to stack size
            Vector3 targetScale = Vector3.one * Mathf.Sqrt(1.0f * city.MaxStackSize / Mod.Instance.CityStackMaxSize);
            targetScale = Vector3.Lerp(cityBG.gameObject.transform.localScale, targetScale, 0.1f * Utils.TimeScale);

            cityBG.gameObject.transform.localScale = targetScale;

            Player owner = city.Owner;
            if (owner != null)
            {
                cityBG.color = owner.Color;
            }
        }

        if (nameLabel)
        {
            // Update number of people
            nameLabel.text = city.Stack.NumUnits() + "/" + city.MaxStackSize;

            if (city.Stack.NumUnits() == city.MaxStackSize)
            {
                nameLabel.color = Color.red;
                nameLabel.text += "\nFull";
            }
            else
            {
                nameLabel.color = Color.white;
            }
        }

        UpdateHighlight();
    }

    /// <summary>
    /// UpdateHighlight resets this to the input controller's value on the next Update. Setting it
    /// to true early also skips the 1.8 start in UpdateHighlight.
    /// </summary>
    public void SetHighlighted(bool highlighted)
    {
        this.highlighted = highlighted;
    }

    public void HighlightPing()
    {
        // Adds 0.4 to the current scale, which then eases back to its target and so gives one
        // pulse.
        highlightMagnitude += 0.4f;
    }

    private void UpdateHighlight()
    {
        bool isHighlighted = InputController.instance.IsHighlighted(city);
        if (isHighlighted != highlighted)
        {
            if (isHighlighted)
            {
                // Turning the highlight on starts it at 1.8, so it shrinks into its pulse instead
                // of growing from 1.
                highlightMagnitude = 1.8f;
            }
            highlighted = isHighlighted;
        }

        bool isActiveTarget = highlighted && InputController.instance.IsActiveTarget(city);

        float highlightTargetMagnitude;
        Color highlightColor;

        if (isActiveTarget)
        {
            // Pulses between 1.3 and 1.7 with a 2 second period, green over the local player's own
            // city and red otherwise.
            highlightTargetMagnitude = 1.5f + Mathf.Cos(Time.time * Mathf.PI) * 0.2f;

            if (city.OwnerID == InputController.instance.localPlayerController.player.PlayerID)
            {
                highlightColor = Color.green;
            }
            else
            {
                highlightColor = Color.red;
            }
        }
        else if (highlighted)
        {
            highlightTargetMagnitude = 1.3f + Mathf.Cos(Time.time * Mathf.PI) * 0.1f;
            highlightColor = Color.white;
        }
        else
        {
            // When not highlighted, the scale eases back to 1 with a transparent colour, and the
            // highlight is hidden once below 1.05.
            highlightTargetMagnitude = 1.0f;
            highlightColor = Color.white;
            highlightColor.a = 0.0f;
        }

        float timeScale = Utils.TimeScale;

        highlightMagnitude = Mathf.Lerp(highlightMagnitude, highlightTargetMagnitude, 0.05f * timeScale);

        if (highlightMagnitude > 1.05f)
        {
            highlight.color = Color.Lerp(highlight.color, highlightColor, 0.1f * timeScale);
            highlight.gameObject.transform.localScale = Vector3.one * highlightMagnitude;
            highlight.gameObject.SetActive(true);
        }
        else
        {
            highlight.gameObject.SetActive(false);
        }
    }

    private void UpdateProductionVisualization()
    {
        // Compares by reference, so the renderer is touched only when the city's production object
        // changes.
        if (city.Production != production)
        {
            production = city.Production;

            if (production != null)
            {
                if (cityProductionPrefab)
                {
                    if (productionRenderer == null)
                    {
                        // The first production creates the child renderer; later ones reuse it
                        // through Init.
                        productionRenderer = InitProductionRenderer(production.MapSprite);
                    }
                    else
                    {
                        productionRenderer.Init(city, production.MapSprite);
                    }
                }

                // The unit class's production sound plays on every change to a new production,
                // even without a prefab.
                GetComponent<AudioSource>().PlayOneShot(production.UnitClass.ProductionSound);
            }
            else
            {
                Destroy(productionRenderer.gameObject);
            }
        }
    }

    private void UpdateUpgradeVisualization()
    {
        List<CityUpgrade> currentUpgrades = city.Upgrades;
        int i = 0;
        // Removes cached entries that no longer match at the same index without advancing i, so
        // later entries shift down and are compared again. For example, cached A, B, C against
        // current A, C drops B and then keeps C.
        while (i < upgrades.Count)
        {
            if (currentUpgrades.Count <= i || currentUpgrades[i] != upgrades[i])
            {
                upgrades.RemoveAt(i);
                SpriteRenderer renderer = upgradeRenderers[i];
                upgradeRenderers.RemoveAt(i);

                if (renderer != null)
                {
                    Destroy(renderer.gameObject);
                }
            }
            else
            {
                ++i;
            }
        }

        if (upgrades.Count < currentUpgrades.Count)
        {
            for (int j = upgrades.Count; j < currentUpgrades.Count; ++j)
            {
                AddUpgradeVisualization(currentUpgrades[j]);
            }
        }
    }

    private void AddUpgradeVisualization(CityUpgrade upgrade)
    {
        if (upgrade.MapSprite != null)
        {
            SpriteRenderer upgradeRenderer = InitUpgradeRenderer(upgrade.MapSprite);

            Vector3 pos = upgradeRenderer.gameObject.transform.position;

            float radius = city.CityRadius * 0.7f;
            // Each existing renderer, null entries included, moves the next one 30 degrees further
            // round. For example, the third sits at 60 degrees: 0.5 radius along x and 0.87 back
            // along z.
            float angle = upgradeRenderers.Count * Mathf.PI / 6;

            // Unit type 0 mirrors the angle left to right, so those upgrades fan out from the
            // opposite side.
            if (upgrade.UnitTypeID == 0)
                angle = Mathf.PI - angle;

            pos.x += Mathf.Cos(angle) * radius;
            pos.z -= Mathf.Sin(angle) * radius;

            upgradeRenderer.gameObject.transform.position = pos;

            upgradeRenderers.Add(upgradeRenderer);
        }
        else
        {
            upgradeRenderers.Add(null);
        }

        upgrades.Add(upgrade);

        // The construction sound plays for each added upgrade, with or without a sprite.
        GetComponent<AudioSource>().PlayOneShot(SoundLibrary.instance.constructionSound);
    }

    public City AssignedCity
    {
        get
        {
            return city;
        }

        set
        {
            city = value;
        }
    }

    // initializes a prefab for the production renderer
    private CityProduction InitProductionRenderer(Sprite mapSprite)
    {
        CityProduction prod = Instantiate(cityProductionPrefab);

        prod.Init(city, mapSprite);

        prod.gameObject.transform.SetParent(gameObject.transform);

        // Centres the child on the city in x and z, keeps the prefab's height, and shifts it along
        // z by a third of its x scale.
        prod.gameObject.transform.position = new Vector3(transform.position.x, prod.gameObject.transform.position.y, transform.position.z + prod.gameObject.transform.localScale.x / 3);

        return prod;
    }

    private SpriteRenderer InitUpgradeRenderer(Sprite mapSprite)
    {
        SpriteRenderer spriteRenderer = null;

        if (cityUpgradePrefab)
        {
            spriteRenderer = Instantiate(cityUpgradePrefab);
            spriteRenderer.sprite = mapSprite;

            spriteRenderer.gameObject.transform.SetParent(gameObject.transform);
            spriteRenderer.gameObject.transform.position = new Vector3(transform.position.x, spriteRenderer.gameObject.transform.position.y, transform.position.z);

        }

        return spriteRenderer;
    }
}
