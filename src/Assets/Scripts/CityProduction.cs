/*
 * Overlays a city's current production sprite with a progress fill that tracks the city's
 * remaining production and blinks while the city's stack is full. Init must run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CityProduction : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer productionRenderer;

    [SerializeField]
    private Image progressImage;

    City city;

    public void Init(City city, Sprite productionSprite)
    {
        productionRenderer.sprite = productionSprite;

        this.city = city;
    }

    void Start()
    {
        if (progressImage && city != null)
        {
            progressImage.fillAmount = 1.0f;
        }
    }

    void Update()
    {
        if (progressImage && city != null)
        {
            float currProduction = city.RemainingProductions.AsFloat();

            // For example, 2.5 remaining gives 3 + 0.25 = 3.25; over 2 units costing 5 each, that
            // is 0.325.
            float progress = (Mathf.Ceil(currProduction) + (currProduction % 1) / 2) / (city.Production.ProductionCount * city.Production.ProductionCosts.AsFloat());

            // While the stack is full, the fill drops to 0 for the last 0.3 s of each second,
            // which makes it blink.
            if (!city.Stack.IsFull() || Time.time % 1.0f < 0.7f)
            {
                progressImage.fillAmount = progress;
                progressImage.color = city.Owner.Color;
            }
            else
            {
                progressImage.fillAmount = 0.0f;
            }
        }
    }
}
