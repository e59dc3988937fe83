/*
 * Abstract base for cards, holding their inspector-set data. Subclasses override how a card
 * applies to a city or connection and what details text it shows. InitializeView fills a UI card
 * view and reads the level and rarity icons from Mod.Instance, so the Mod singleton must exist
 * before a view is built. CompareTo sorts cards by category, then rarity from highest down, then
 * title, then level from highest down, then type id.
 */
using UnityEngine;

using UnityEngine.UI;
using System;
using TrueSync;

[Serializable]
public abstract class Card : IComparable<Card>
{
	/// <summary>
	/// The declared order sets the numeric values: CompareTo sorts on them, and the rarity icon
	/// list in Mod is keyed by them.
	/// </summary>
	public enum CardRarity
	{
		COMMON, // 0
		RARE, // 1
		LEGENDARY // 2
	}

	/// <summary>
	/// A card does not store this; GetCardCategory derives it from the runtime subclass, and its
	/// declared order is the first sort key in CompareTo.
	/// </summary>
	public enum CardCategory
	{
		PRODUCTION, // 0
		UPGRADE, // 1
		ATTACK, //2
		RESOURCE //3
	}



	[SerializeField]
	protected string name;

	[SerializeField]
	private int cardTypeID;

	[SerializeField]
	protected Sprite cardImage;

	/// <summary>
	/// Fixed-point cost, shown as the energy text in InitializeView.
	/// </summary>
	[SerializeField]
	protected FP actionPointCosts;

	[SerializeField]
	private Sprite mapSprite;

	[SerializeField]
	private int giftChanceFactor;

	[SerializeField]
	private CardRarity rarity;

	[SerializeField]
	protected string popupTitle;

	[SerializeField]
	protected string description;

	[SerializeField]
	protected string specialEffect;

	/// <summary>
	/// Selects the level icon in InitializeView; Production also scales damage and hit points by
	/// it.
	/// </summary>
	[SerializeField]
	protected int cardLevel;

	public string PopupTitle{
		get{
			return popupTitle;
		}
	}

	public string Description{
		get{
			return description;
		}
	}

	public string SpecialEffect{
		get{
			return specialEffect;
		}
	}

	public int CardTypeID
	{
		get{
			return cardTypeID;
		}
	}

	public int CardLevel
	{
		get{
			return cardLevel;
		}
	}

	public int GiftChanceFactor{
		get
		{
			return giftChanceFactor;
		}
	}

	public CardRarity Rarity
	{
		get{
			return rarity;
		}
	}

	public string Name
	{
		get{
			return name;
		}
	}

	public Sprite CardImage
	{
		get
		{
			return cardImage;
		}
	}

	public FP ActionPointCosts
	{
		get
		{
			return actionPointCosts;
		}
	}

	public Sprite MapSprite
	{
		get
		{
			return mapSprite;
		}
	}

	//Implement in child classes
	//Returns the result, it has been applied to the city
	public virtual bool ApplyToCity(City city)
	{
		// A plain card has no city effect, so by default it reports that nothing was applied.
		return false;
	}

	public virtual bool ApplyToConnection(Connection con)
	{
		// RoadUpgrade overrides this to add itself to the connection; the default reports that
		// nothing was applied.
		return false;
	}

	public virtual bool IsApplicableToEnemyCity(){

		// Default false; SpecialAttack overrides it to return true.
		return false;
	}

	public virtual string GetAdditionalInformation()
	{
		// Fills the details text of the card view; CityUpgrade, RoadUpgrade, Production and
		// SpecialAttack override it.
		return string.Empty;
	}

	public virtual string GetViewName()
	{
		// Title shown on the card view; Production appends its total production time.
		return Name;
	}

	/// <summary>
	/// amountText, image and rarityIcon may be null. A missing image falls back to the Image
	/// component on viewObject, and a null rarity sprite from Mod leaves the current sprite in
	/// place. levelIcon, energyNeedText, cardNameText and detailsText are written without checks,
	/// so they must be set.
	/// </summary>
	public void InitializeView(GameObject viewObject, Text energyNeedText, Text cardNameText, Text detailsText, bool hasDisableColor, bool smallScaleAtStart, Text amountText, int amount, Image image, Image levelIcon, Image rarityIcon)
	{
		levelIcon.sprite = Mod.Instance.GetIconForLevel(cardLevel);
		// Appending string.Empty turns the FP cost into text through its string conversion.
		energyNeedText.text = ActionPointCosts + string.Empty;
		cardNameText.text = GetViewName();
		if(amountText != null)
			amountText.text = amount + string.Empty;

		if(image == null){
			image = viewObject.GetComponent<Image>();
		}
		if(image){
			// Applies a dull reddish-grey tint when the caller asks for the disabled look.
			if(hasDisableColor)
				image.color = new Color(0.6f,0.5f,0.5f,1f);

			if(CardImage != null)
				image.sprite = CardImage;
		}
		if(rarityIcon){
			Sprite rareIcon = Mod.Instance.GetIconForCardRarity(Rarity);
			if(rareIcon != null) rarityIcon.sprite = rareIcon;
		}
		detailsText.text = GetAdditionalInformation();
		// Shrinks the view to a fifth of its size on every axis.
		if(smallScaleAtStart)
			viewObject.transform.localScale = new Vector3(0.2f,0.2f,0.2f);
	}

	/// <summary>
	/// A card that is not a Production, CityUpgrade or SpecialAttack, such as a RoadUpgrade, falls
	/// through to RESOURCE.
	/// </summary>
	public CardCategory GetCardCategory(){
		if(this is Production) return CardCategory.PRODUCTION;
		if(this is CityUpgrade) return CardCategory.UPGRADE;
		if(this is SpecialAttack) return CardCategory.ATTACK;
		return CardCategory.RESOURCE;
	}

	#region IComparable implementation
	/// <summary>
	/// other must not be null. Example: for this LEGENDARY (2) card against a COMMON (0) card of
	/// the same category, other.Rarity.CompareTo(Rarity) gives 0 against 2, which is negative, so
	/// the legendary card sorts first.
	/// </summary>
	public int CompareTo (Card other)
	{
		int result = GetCardCategory().CompareTo(other.GetCardCategory());
		if(result != 0) return result;
		result = other.Rarity.CompareTo(Rarity);
		if(result != 0) return result;
		result = PopupTitle.CompareTo(other.PopupTitle);
		if(result != 0) return result;
		result = other.CardLevel.CompareTo(CardLevel);
		if(result != 0) return result;
		return CardTypeID.CompareTo(other.CardTypeID);

	}
	#endregion
}
