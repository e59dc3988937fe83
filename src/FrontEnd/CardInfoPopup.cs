/*
 * Fills a card detail popup from a Card and then activates it. Init sets the title, the card view,
 * the description and the special-effect text, and the owned amount from the player's inventory.
 * Unit stats (hitpoints, speed, production time, good-against) are shown only for Production
 * cards; for every other card that section is hidden. Numeric stats go through FloatToStatString
 * so they share one two-decimal format.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CardInfoPopup : MonoBehaviour
{
    public CardViewManagement cardView;
    public Text cardName;
    public GameObject unitInfoSection;
    public Text description;
    public Text specialEffect;

    public Text HP;
    public Text Speed;
    public Text ProductionTime;
    public Text GoodAgainst;
    public Text AttackSpeed;
    public Text Amount;


    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// TrueSync fixed-point values are cast to float first, so they use the same formatting as
    /// plain floats.
    /// </summary>
    public string FloatToStatString(TrueSync.FP fp)
    {
        float f = (float)fp;
        return FloatToStatString(f);
    }

    /// <summary>
    /// Always two decimals: 3.14159 gives "3.14" and 2 gives "2.00".
    /// </summary>
    public string FloatToStatString(float f)
    {
        return f.ToString("0.00");
    }

    public void Init(Card card)
    {
        cardName.text = card.PopupTitle;

        cardView.Initialize(card, 1);

        // This compares the exact runtime type, so a subclass of Production would not count and
        // would hide the unit section.
        if (card.GetType() == typeof(Production))
        {
            Production production = (Production)card;
            HP.text = FloatToStatString(production.Hitpoints);
            Speed.text = FloatToStatString(production.UnitClass.Speed);
            ProductionTime.text = FloatToStatString(production.ProductionCosts);
            GoodAgainst.text = production.UnitClass.GoodAgainst;
            unitInfoSection.SetActive(true);
        }
        else
        {
            unitInfoSection.SetActive(false);
        }

        // The description and Amount labels are null-checked, so a popup prefab may leave them
        // out; specialEffect has no such check.
        if (description != null)
        {
            description.text = card.Description;
        }

        // An empty special effect is shown as "-" so the label is never blank.
        if (card.SpecialEffect == string.Empty)
        {
            specialEffect.text = "-";
        }
        else
        {
            specialEffect.text = card.SpecialEffect;
        }

        if (Amount != null)
        {
            // Appending string.Empty turns the integer inventory count into label text.
            Amount.text = DataManager.Instance.PlayerInventoryData.Data.GetInventoryAmount(card.CardTypeID) + string.Empty;
        }

        gameObject.SetActive(true);
    }
}
