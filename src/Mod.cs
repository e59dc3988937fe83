/*
 * Singleton holding the inspector-set data for a mod: card lists by kind, unit types and classes,
 * match tuning values, gift and inventory lists, level thresholds, icons and crafting recipes.
 * Instance stays null until the first Awake. Lookups by id scan the lists. Level icons, rarity
 * icons and recipes are cached in dictionaries filled on first use. The level queries derive a
 * player level from victory points using levelRequirements.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using TrueSync;



/// <summary>
/// The class that holds all data for a certain mod.
/// Tweak values via inspector. This object will be instatiated at app start and not be destroyed.
/// Access via the static Mod.Instance method.
/// </summary>
public class Mod : TrueSyncBehaviour {
	/// <summary>
	/// Set by the first Awake; any later Mod object destroys itself, so this reference does not
	/// change afterwards.
	/// </summary>
	private static Mod instance = null;

	[SerializeField]
	[Tooltip("Client Version ID")]
	private int versionID;

	[SerializeField]
	private List<UnitType> unitTypes;

	[SerializeField]
	private List<UnitClass> unitClasses;

	[SerializeField]
	private List<Production> productionCards;

	[SerializeField]
	private List<CityUpgrade> cityUpgradeCards;

	[SerializeField]
	private List<RoadUpgrade> roadUpgradeCards;

	[SerializeField]
	private List<SpecialAttack> specialAttackCards;

	[SerializeField]
	private int cityStackMaxSize;

	[SerializeField]
	private int frontLineStackMaxSize;

	[SerializeField]
	private FP segmentLength;

	[SerializeField]
	private FP cityRadius;

	[SerializeField]
	[Tooltip("City HP regeneration (without upgrades)")]
	private FP baseRegenerationRate;

	[SerializeField]
	[Tooltip("default city hit points")]
	private FP cityHitPoints;

	[SerializeField]
	[Tooltip("Maximum Action Points during a match")]
	private FP maximumActionPoint;

	[SerializeField]
	[Tooltip("Player action point regeneration")]
	private FP actionPointRegenerationRate;

	[SerializeField]
	[Tooltip("Scale all damage values to speed up / slow down battles")]
	private FP globalDamageModifier;

	[SerializeField]
	[Tooltip("Scale damage done to cities by all units")]
	private FP cityDamageModifier;

	[SerializeField]
	[Tooltip("This lists contains ids of the cards in initial inventory")]
	private List<int> initialCardInventory;

	[SerializeField]
	[Tooltip("This lists contains first N gifts that a player will receive")]
	private List<int> firstNGiftCards;

	[SerializeField]
	[Tooltip("This lists contains icons for each card level")]
	private List<CardLevelIconEntry> cardLevelIcons;

	[SerializeField]
	[Tooltip("0=common, 1=rare, 2=legendary")]
	private List<CardRarityIconEntry> cardRarityImages;

	[SerializeField]
	[Tooltip("This lists contains crafting recipes")]
	private List<CraftingRecipe> craftingRecipes;

	[SerializeField]
	[Tooltip("The number of arena maps supported by this mod")]
	private int numOfArenaMaps;

	/// <summary>
	/// Ascending thresholds: a player must exceed entry i to reach level i+2. GetCurrentLevel stops
	/// at the first threshold not exceeded, so the order matters.
	/// </summary>
	[SerializeField]
	[Tooltip("player level victory point requirement in terms of victory points")]
	private List<int> levelRequirements;

	[SerializeField]
	[Tooltip("List of single player maps, from easy to hard")]
	private List<int> singlePlayerMaps;

	[SerializeField]
	[Tooltip("List of ai names")]
	private List<string> aiNameList;

	/// <summary>
	/// Built from cardLevelIcons on a lookup that finds the cache empty; levels must be unique or
	/// Dictionary.Add throws.
	/// </summary>
	private Dictionary<int,Sprite> levelIconsCache;

	/// <summary>
	/// Built from cardRarityImages on the first lookup only; rarities must be unique.
	/// </summary>
	private Dictionary<Card.CardRarity,Sprite> rarityIconsCache;

	/// <summary>
	/// Maps recipeID to recipe, filled from craftingRecipes on first lookup; recipe ids must be
	/// unique or Dictionary.Add throws.
	/// </summary>
	private Dictionary<int,CraftingRecipe> recipeCache;

	/// <summary>
	/// Cards owned beyond the initial inventory count as gifts already given, so the method returns
	/// the remaining tail of firstNGiftCards. Example: with 5 gifts, an initial inventory of 10 and
	/// 12 owned cards, 5 - 2 = 3 remain, firstIndex is 2, and entries 2 to 4 are returned. Owning
	/// more than the initial cards plus all gifts gives an empty list.
	/// </summary>
	public List<int> GetForcedGifts()
	{
		List<int> result = new List<int>();
		if(DebugController.Instance.IsSinglePlayerDebugMode()) return result;
		int numOfUnpackedGifts  = firstNGiftCards.Count - (DataManager.Instance.PlayerInventoryData.Data.cards.Length - initialCardInventory.Count);
		int firstIndex = Mathf.Max(0, firstNGiftCards.Count - numOfUnpackedGifts);
		for(int i = firstIndex; i < firstNGiftCards.Count; i++)
		{
			result.Add(firstNGiftCards[i]);
		}
		return result;
	}

	public int VersionID
	{
		get
		{
			return versionID;
		}
	}

	public List<UnitType> UnitTypes
	{
		get
		{
			return unitTypes;
		}
	}

	public List<UnitClass> UnitClasses
	{
		get
		{
			return unitClasses;
		}
	}

	/// <summary>
	/// Linear search that returns null when no unit type has the id.
	/// </summary>
	public UnitType GetUnitType(int typeID)
	{
		foreach(UnitType ut in unitTypes)
		{
			if(ut.TypeID == typeID)
			{
				return ut;
			}
		}
		return null;
	}

	/// <summary>
	/// Example: with thresholds [100, 250] and 180 points, 100 &lt; 180 raises the level to 2; 250
	/// is not below 180, so the loop stops and 2 is returned. Exactly matching a threshold does not
	/// level up.
	/// </summary>
	public int GetCurrentLevel(int victoryPoints)
	{
		int result = 1;
		for(int i = 0; i < levelRequirements.Count; i++){
			if(levelRequirements[i] < victoryPoints)
			{
				result++;
			}
			else
			{
				break;
			}
		}
		return result;
	}

	public string RandomAIName()
	{
		// Guards the empty list, which would make the index below out of range.
		if(aiNameList.Count == 0) return "Seargent Enpeacee";
		// The integer overload excludes the upper bound, so every index is valid.
		int index = UnityEngine.Random.Range(0, aiNameList.Count);
		return aiNameList[index];
	}

	public int GetNextLevel(int victoryPoints)
	{
		int currentLevel = GetCurrentLevel(victoryPoints);
		// At the top level, which is one more than the threshold count, the next level equals the
		// current one.
		int nextLevel = levelRequirements.Count+1 == currentLevel ? currentLevel : currentLevel + 1;
		return nextLevel;
	}

	/// <summary>
	/// Gets the level progress in a range from [0-1]
	/// </summary>
	/// <returns>The level progress.</returns>
	/// <param name="victoryPoints">Victory points.</param>
	public float GetLevelProgress(int victoryPoints)
	{
		int currentLevel = GetCurrentLevel(victoryPoints);
		int nextLevel = GetNextLevel(victoryPoints);
		// At the maximum level this reports full progress and avoids dividing by zero.
		if(nextLevel == currentLevel) return 1;

		// Level L starts at threshold L-2, and level 1 starts at 0. Example: with thresholds [100,
		// 250] and 180 points, level 2 starts at 100 and level 3 at 250, so progress is
		// (180-100)/150 ≈ 0.53.
		float currentLevelMin = currentLevel == 1 ? 0 : levelRequirements[currentLevel-2];
		float nextLevelMin = nextLevel == 1 ? 0 : levelRequirements[nextLevel-2];
		float difference = nextLevelMin - currentLevelMin;
		float progressInLevel = victoryPoints - currentLevelMin;
		return progressInLevel / difference;
	}

	public int GetNextLevelRequirement(int victoryPoints)
	{
		int nextLevel = GetNextLevel(victoryPoints);
		// nextLevel is 1 only when levelRequirements is empty, so there is no threshold to return.
		if(nextLevel == 1) return 0;
		return levelRequirements [nextLevel - 2];
	}

	public Sprite GetIconForLevel(int level)
	{
		if(levelIconsCache == null) levelIconsCache = new Dictionary<int, Sprite>();
		if(levelIconsCache.Count == 0)
		{
			for(int i = 0; i < cardLevelIcons.Count; i++)
			{
				levelIconsCache.Add(cardLevelIcons[i].level,cardLevelIcons[i].icon);
			}
		}
		if(levelIconsCache.ContainsKey(level)){
			return levelIconsCache[level];
		}else{
			return null;
		}
	}

	public Sprite GetIconForCardRarity(Card.CardRarity rarity)
	{
		if(rarityIconsCache == null) {
			rarityIconsCache = new Dictionary<Card.CardRarity, Sprite>();
			for(int i = 0; i < cardRarityImages.Count; i++)
			{
				rarityIconsCache.Add(cardRarityImages[i].rarity,cardRarityImages[i].icon);
			}
		}
		if(rarityIconsCache.ContainsKey(rarity)){
			return rarityIconsCache[rarity];
		}else{
			return null;
		}
	}

	public float GetLevelMultiplier(int level)
	{
		// Returns 1.1 raised to the level: level 0 gives 1 and level 2 gives 1.21. Production
		// scales damage and hit points by this value.
		return Mathf.Pow(1.1f,level);
	}

	public UnitClass GetUnitClass(int classID)
	{
		foreach(UnitClass uc in unitClasses)
		{
			if(uc.ClassID == classID)
			{
				return uc;
			}
		}
		return null;
	}

	public List<Production> ProductionCards
	{
		get{
			return productionCards;
		}
	}

	public List<CityUpgrade> CityUpgradeCards
	{
		get{
			return cityUpgradeCards;
		}
	}

	public List<RoadUpgrade> RoadUpgradeCards
	{
		get{
			return roadUpgradeCards;
		}
	}

	public List<SpecialAttack> SpecialAttackCards
	{
		get{
			return specialAttackCards;
		}
	}

	public List<Card> AllCards
	{
		get{
			return GetAllCardsFiltered();
		}
	}

	/// <summary>
	/// Builds a new list on each call, in the order city upgrades, road upgrades, production cards,
	/// special attacks; road upgrades come in under the buildings flag.
	/// </summary>
	public List<Card> GetAllCardsFiltered(bool includeUnits = true, bool includeBuildings = true, bool includeSpecialAttacks = true, bool includeResources = true)
	{
		List<Card> allCards = new List<Card>();
		if(includeBuildings)
		{
			foreach(CityUpgrade cu in Mod.Instance.CityUpgradeCards)
				allCards.Add(cu);

			foreach(RoadUpgrade ru in Mod.Instance.RoadUpgradeCards)
				allCards.Add(ru);
		}

		if(includeUnits)
		{
			foreach(Production pc in Mod.Instance.ProductionCards)
				allCards.Add(pc);
		}
		if(includeSpecialAttacks)
		{
			foreach(SpecialAttack sa in Mod.Instance.SpecialAttackCards)
				allCards.Add(sa);
		}

		return allCards;
	}

	public void SetupStartInventory(GameSparksManager.OnStartDeckSetupCompleted func)
	{
		GameSparksManager.Instance.AddStartInventory (func);
	}

	public void ResetStoredDeck()
	{
		// Saving an empty deck through DeckManager replaces the stored one.
		Deck deck = new Deck ();
		deck.deck = new int[0];
		DeckManager.Instance.StorePlayerDeck (deck);
	}

	public List<Card> StoredDeck
	{
		get
		{
			// Single-player debug mode plays with every card; otherwise DeckManager loads the
			// locally saved deck.
			if(DebugController.Instance.IsSinglePlayerDebugMode())
			{
				return DebugDeck;
			}else{
				return DeckManager.Instance.LoadPlayerDeckLocally ();
			}

		}
	}

	public List<Card> DebugDeck
	{
		get
		{
			return AllCards;
		}
	}

	public void Awake()
	{
		// The first instance becomes the singleton and survives scene loads; any later Mod
		// destroys its own GameObject.
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (this.gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	public override void OnSyncedStart() {

		base.OnSyncedStart();

	}

	public override void OnSyncedInput() {

		base.OnSyncedInput();

	}

	public override void OnSyncedUpdate() {

		base.OnSyncedUpdate();

	}

	/// <summary>
	/// Searches city upgrades, then road upgrades, special attacks and production cards. If ids
	/// repeat, the first match wins; the method returns null when nothing matches.
	/// </summary>
	public Card GetCardByID(int id)
	{
		List<Card> allCards = new List<Card>();
			foreach(CityUpgrade cu in Mod.Instance.CityUpgradeCards)
				allCards.Add(cu);

			foreach(RoadUpgrade ru in Mod.Instance.RoadUpgradeCards)
				allCards.Add(ru);
		
			foreach(SpecialAttack sa in Mod.Instance.SpecialAttackCards)
				allCards.Add(sa);

			foreach(Production pc in Mod.Instance.ProductionCards)
				allCards.Add(pc);

		foreach(Card c in allCards)
		{
			if(c.CardTypeID == id)
			{
				return c;
			}
		}
		return null;
	}

	public static Mod Instance
	{
		get
		{
			return instance;
		}
	}

	public int CityStackMaxSize
	{
		get
		{
			return cityStackMaxSize;
		}
	}

	public int FrontLineStackMaxSize
	{
		get
		{
			return frontLineStackMaxSize;
		}
	}

	public FP SegmentLength
	{
		get
		{
			return segmentLength;
		}
	}

	public FP CityRadius
	{
		get
		{
			return cityRadius;
		}
	}

	public FP BaseRegenerationRate
	{
		get
		{
			return baseRegenerationRate;
		}
	}

	public FP MaximumActionPoint
	{
		get
		{
			return maximumActionPoint;
		}
	}

	public FP ActionPointRegenerationRate
	{
		get
		{
			return actionPointRegenerationRate;
		}
	}

	public FP CityHitPoints
	{
		get
		{
			return cityHitPoints;
		}
	}

	public FP GlobalDamageModifier
	{
		get
		{
			// A zero or negative setting counts as 1, so leaving the field unset leaves damage
			// unscaled.
			if(globalDamageModifier > 0) return globalDamageModifier;
			return 1f;
		}
	}

	public FP CityDamageModifier
	{
		get
		{
			// Uses the same fallback: a non-positive value reads as 1.
			if(cityDamageModifier > 0) return cityDamageModifier;
			return 1f;
		}
	}

	public List<int> InitialCardInventory
	{
		get
		{
			return initialCardInventory;
		}
	}

	public List<CraftingRecipe> CraftingRecipes
	{
		get
		{
			return craftingRecipes;
		}
	}

	public CraftingRecipe GetCraftingRecipeByID(int id)
	{
		if (recipeCache == null)
			recipeCache = new Dictionary<int, CraftingRecipe>();
		if(recipeCache.Count == 0)
		{
			foreach(CraftingRecipe cr in craftingRecipes)
			{
				recipeCache.Add(cr.recipeID, cr);
			}
		}
		// Unknown ids give null.
		if(recipeCache.ContainsKey(id))
		{
			return recipeCache [id];
		}
		else
		{
			return null;
		}
	}

	public int NumOfArenaMaps
	{
		get{
			return numOfArenaMaps;
		}
	}

	public List<int> SinglePlayerMaps
	{
		get{
			return singlePlayerMaps;
		}
	}
}

/// <summary>
/// Inspector pair that maps a card level to its icon for GetIconForLevel.
/// </summary>
[Serializable]
public class CardLevelIconEntry
{
	public int level;
	public Sprite icon;
}

/// <summary>
/// Inspector pair that maps a rarity to its icon for GetIconForCardRarity.
/// </summary>
[Serializable]
public class CardRarityIconEntry
{
	public Card.CardRarity rarity;
	public Sprite icon;
}
