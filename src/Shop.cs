/*
 * Runs the in-game shop: five upgrade boosts bought with stars, nine store products handed to
 * StoreBilling, and the static values the rest of the game reads. Start builds both item tables,
 * reads saved levels through LoadShopState and fills the labels. Buy and ReCount change
 * CurrentBuysBoost, then SaveShopState writes the levels under each item's code and UpdateShop
 * redraws costs and counters. LoadShopState and Buy derive the same statics from a level and store
 * them under their own PlayerPrefs keys. Gold and KeysCount are static and are written back to
 * PlayerPrefs on purchases and in OnDisable.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Text;

public class Shop : MonoBehaviour {
	/// <summary>
	/// Describes one boost. The cost of the next level is start_price times multiplicator raised to
	/// the current level plus one, and code doubles as the PlayerPrefs key that holds the bought
	/// level.
	/// </summary>
	public struct ItemStruct
	{ 
		public int start_price;
		public int max_level;
		public float multiplicator;
		public string title;
		public string code;
		public string sprite_name;
		public string description;
	}

	/// <summary>
	/// Indexed 0 to 4 in step with ShopBoosts and CurrentBuysBoost, and in Buy a ShopItem's
	/// idItemInList picks the entry.
	/// </summary>
	private ItemStruct[] ShopItemsData;
	public ShopItem[] ShopBoosts;
	public ShopItem[] ShopCharacters;
	public ShopItem[] ShopStore;

	private StoreItemStruct[] StoreItemsData;
	
	/// <summary>
	/// Holds labels taken from a ShopStore entry plus the product code passed to
	/// StoreBilling.purchaseProduct.
	/// </summary>
	[System.Serializable]
	public struct StoreItemStruct
	{ 
		public UILabel title;
		public UILabel price;
		public UILabel description;
		public string code;
		public string sprite_name;
	}
	
	public GameObject ShopItem;
	public GameObject ShopStoreItem;
	
	private GameObject[] ShopItems;
	private GameObject[] StoreItems;
	
	/// <summary>
	/// Bought level of each boost, from 0 up to its max_level. Buy never raises it past max_level,
	/// and ReCount takes it back to 0.
	/// </summary>
	private int[] CurrentBuysBoost;
	private int[] CurrentBuysStore;
	
	private UISprite ShopTittle;
	private UISprite CharactersTittle;
	private UISprite StoreTittle;

	
	public GameObject guipanel;
	public GameObject endgamepanel;
	public GameObject shoppanel;
	public GameObject shopboostpanel;
	public GameObject shoppersonpanel;
	public GameObject shopstorepanel;
	public GameObject shopPanel;
	public GameObject scorePanel;
	public GameObject authorsPanel;
	public GameObject mainPanel;
	
	private UIScrollBar BoostsScrollBar;
	private UIScrollBar StoreScrollBar;
	
	private string transact = "";

	public string shop_record_url = "http://game-server.example/desher_server/add_buy_record.php";

	/// <summary>
	/// Current stars, shared through the static field and saved under the "stars" key.
	/// </summary>
	public static int gold;
	
	public UILabel Shop_Count_Stars;
	public UILabel Shop_Count_Keys;
	
	public static int RocketCount;
	public static int MaxRocketCount;
	public static float ScooterSpeedBonus;
	public static int ElfType;
	public static int KeysCount;
	public static int SaveSecondsAbs;
	public static float SaveSecondsRlt;
    public static int StarsAdd;
	// Flight seconds of elf types 0, 1 and 2, as SetRunType gives them.
	public static float[] elf_fly_seconds = {4f, 8f, 12f};
	
	public IAchievement[] achievements;
	public UILabel infolabel;

	public void Restore() {

	}

	// Use this for initialization
	void Start () {
		gold = PlayerPrefs.GetInt ("stars", 0);
		
		RocketCount = PlayerPrefs.GetInt ("RocketCount", 0);
		ScooterSpeedBonus = PlayerPrefs.GetFloat ("ScooterSpeedBonus", 0.0f);
		ElfType = PlayerPrefs.GetInt ("ElfType", 0);
		KeysCount = PlayerPrefs.GetInt ("KeysCount", 0);
		SaveSecondsAbs = PlayerPrefs.GetInt ("SaveSecondsAbs", 0);
		SaveSecondsRlt = PlayerPrefs.GetFloat ("SaveSecondsRlt", 0.0f);
        // StarsAdd defaults to 1 when no value is stored.
        StarsAdd = PlayerPrefs.GetInt("StarsAdd", 1);
		
		// Each array holds one slot per boost, so ShopBoosts needs at least five entries.
		ShopItems = new GameObject[5];
		ShopItemsData = new ItemStruct[5];
		CurrentBuysBoost = new int[5];
		
		ShopItemsData[0] = new ItemStruct {
			code = "1",
			start_price = 50,
			max_level = 4,
			multiplicator = 2.2f,
			sprite_name = "SI_rockets",
			description = "Count of Rockets",
			title = "Rockets Storage"
		};
			
		ShopItemsData[1] = new ItemStruct {
			code = "2",
			start_price = 50,
			max_level = 3,
			multiplicator = 3,
			sprite_name = "SI_scooter",
			description = "Scooter Time Bonus",
			title = "Scooter Time"
		};
		
		ShopItemsData[2] = new ItemStruct {
			code = "3",
			start_price = 1000,
			max_level = 2,
			multiplicator = 10,
			sprite_name = "SI_elf",
			description = "Elf Time Bonus",
			title = "Elf Time"
		};
		
		ShopItemsData[3] = new ItemStruct {
			code = "5",
			start_price = 50,
			max_level = 3,
			multiplicator = 10,
			sprite_name = "SI_freeztiming",
			description = "Time Save Bonus Add",
			title = "Time Save (sec)"
		};
		
		ShopItemsData[4] = new ItemStruct {
			code = "6",
			start_price = 50,
			max_level = 3,
			multiplicator = 10,
			sprite_name = "SI_freeztiming",
			description = "Time Save Bonus Add",
			title = "Time Save (%)"
		};
		
		// Rockets Storage tops out at level 4, so MaxRocketCount is 4.
		MaxRocketCount = ShopItemsData[0].max_level;
		
		StoreItems = new GameObject[9];
		StoreItemsData = new StoreItemStruct[9];
		
		// The shop panel is switched on while labels and sprites are set, and switched off again
		// at the end of Start.
		shoppanel.SetActive(true);
		// Needs nine ShopStore entries. Each one gets its product code and sprite, and its labels
		// are kept in StoreItemsData.
		for(int	i = 0; i < StoreItemsData.Length; i++)
		{
			string code = "";
			string sprite_name = "";
			
			switch(i) {
				case 0: 
					code = "desher_pos";
					sprite_name = "pile of stars";
					break;
				case 1: 
					code = "desher_bos";
					sprite_name = "boot of stars";
					break;
				case 2: 
					code = "desher_bxos";
					sprite_name = "box of stars";
					break;
				case 3: 
					code = "desher_bgos";
					sprite_name = "bags of stars";
					break;
				case 4: 
					code = "desher_tos";
					sprite_name = "sleigh of stars";
					break;
				case 5: 
					code = "desher_bok";
					sprite_name = "bunch of keys";
					break;
				case 6: 
					code = "desher_hok";
					sprite_name = "heap of keys";
					break;
				case 7: 
					code = "desher_sok";
					sprite_name = "sack of keys";
					break;
				case 8: 
					code = "desher_2s";
					sprite_name = "x2";
					break;	
			}
			
			// title takes TitleLabel, price takes BuyLabel and description takes CostLabel.
			StoreItemsData[i] = new StoreItemStruct{
				code = code,
				sprite_name = sprite_name,
				title = ShopStore[i].TitleLabel,
				price = ShopStore[i].BuyLabel,
				description = ShopStore[i].CostLabel
			};
			ShopStore[i].ItemSprite.spriteName = StoreItemsData[i].sprite_name;

		}

		// Levels must be loaded before the loop below, which prices each boost from
		// CurrentBuysBoost.
		LoadShopState (ShopItemsData);
		
		for(int	i = 0; i < ShopItemsData.Length; i++)
		{
			
			// For example, Scooter Time (start 50, multiplicator 3) costs 150 at level 0, 450 at
			// level 1 and 1350 at level 2.
			int numCost = (int)(ShopItemsData[i].start_price * Mathf.Pow(ShopItemsData[i].multiplicator, CurrentBuysBoost[i] + 1));
			ShopBoosts[i].TitleLabel.text = ShopItemsData[i].title;
			
			// At max_level the cost label is blank and the levels label shows, for example, "3/3".
			ShopBoosts[i].CostLabel.text = (CurrentBuysBoost[i] == ShopItemsData[i].max_level) ? "" : numCost.ToString ();
			ShopBoosts[i].ItemSprite.spriteName = ShopItemsData[i].sprite_name;
			ShopBoosts[i].LevelsLabel.text = CurrentBuysBoost[i].ToString () + "/" + ShopItemsData[i].max_level.ToString ();	
		}
		shoppanel.SetActive(false);
		
		KeysCount = PlayerPrefs.GetInt ("KeysCount", 0);
		gold = PlayerPrefs.GetInt ("stars", 0);
		Shop_Count_Stars.text = gold.ToString();
		Shop_Count_Keys.text = KeysCount.ToString();
	}
	
	/// <summary>
	/// Redraws only cost, level and the two counters; title and sprite stay as Start set them.
	/// </summary>
	void UpdateShop (ItemStruct[] ShopItemsData) {
		for(int	i = 0; i < ShopItemsData.Length; i++)
		{
		
			int numCost = (int)(ShopItemsData[i].start_price * Mathf.Pow(ShopItemsData[i].multiplicator, CurrentBuysBoost[i] + 1));
			ShopBoosts[i].CostLabel.text = CurrentBuysBoost[i] == ShopItemsData[i].max_level ? "" :  numCost.ToString(); 
			ShopBoosts[i].LevelsLabel.text = CurrentBuysBoost[i].ToString() + "/" +  ShopItemsData[i].max_level.ToString();
		}
		Shop_Count_Stars.text = gold.ToString();
		Shop_Count_Keys.text = KeysCount.ToString();
	}
	
	/// <summary>
	/// Writes each level under the item's code ("1", "2", "3", "5", "6"), the same keys
	/// LoadShopState reads.
	/// </summary>
	void SaveShopState(ItemStruct[] IS)
	{
		for(int i = 0; i < IS.Length; i++)
		{
			PlayerPrefs.SetInt (IS[i].code, CurrentBuysBoost[i]);
		}
			
	}
	
	/// <summary>
	/// Also rebuilds the statics from the levels and stores them, so after ReCount they fall back
	/// to their level-0 values.
	/// </summary>
	void LoadShopState(ItemStruct[] IS)
	{
		for(int i = 0; i < IS.Length; i++)
		{
			CurrentBuysBoost[i] = PlayerPrefs.GetInt (IS[i].code, 0);

			switch (i) {
			case 0: 
				RocketCount = CurrentBuysBoost[i];
				PlayerPrefs.SetInt ("RocketCount", RocketCount);
				break;
			case 1: 
				ScooterSpeedBonus = CurrentBuysBoost[i] * 1.0f;
				PlayerPrefs.SetFloat ("ScooterSpeedBonus", ScooterSpeedBonus);
				break;
			case 2: 
				ElfType = CurrentBuysBoost[i];
				PlayerPrefs.SetInt ("ElfType", ElfType);
				break;
			case 3: 
				// Level 0 gives 2 seconds, level 1 gives 2^1.8 ≈ 3.48, truncated to 3, level 2
				// gives 6 and level 3 gives 10.
				SaveSecondsAbs = (int)Mathf.Pow (2, 1 + CurrentBuysBoost[i] * 0.8f);
				PlayerPrefs.SetInt ("SaveSecondsAbs", SaveSecondsAbs);
				break;
			case 4: 
				// Each level adds 0.2, so level 3 gives about 0.6.
				SaveSecondsRlt = CurrentBuysBoost[i] * 0.2f;
				PlayerPrefs.SetFloat ("SaveSecondsRlt", SaveSecondsRlt);
				break;
			}
		}		
	}

	public void FromShopToEnd() {
		Debug.Log("FromShopToEnd");
		guipanel.SetActive(false);
		shoppanel.SetActive(false);
		endgamepanel.SetActive(true);
	}
	
	/// <summary>
	/// Refunds every boost and resets it to level 0.
	/// </summary>
	public void ReCount() {
		for(int i = 0; i < ShopItemsData.Length; i++)
		{
			// Each pass adds start_price times multiplicator raised to the current level, then
			// lowers the level. Elf Time at level 2 returns 1000·10² + 1000·10¹ = 110000 stars.
			while (0 < CurrentBuysBoost[i]) {
				gold += (int)(ShopItemsData[i].start_price * Mathf.Pow(ShopItemsData[i].multiplicator, CurrentBuysBoost[i]--));
			}
		}
		// Saving first puts the zero levels in PlayerPrefs, then loading recomputes the statics
		// from them. Gold itself reaches "stars" later, through a purchase or OnDisable.
		SaveShopState(ShopItemsData);
		LoadShopState(ShopItemsData);
		UpdateShop(ShopItemsData);
		Debug.Log ("ReCount");
	}
	
	/// <summary>
	/// Sends the parameters as a GET query to shop_record_url and only logs the reply.
	/// </summary>
	IEnumerator ShopRecord(string paramaters) {
		WWW www = new WWW (shop_record_url + "?" + paramaters);
		yield return www;
		Debug.Log("www: " + www.text);
	}

	/// <summary>
	/// Reports achievement progress; the callback only logs whether the report succeeded.
	/// </summary>
	public void AchLoad(string achId, float addPerc)
	{
		Social.ReportProgress(achId, addPerc, (bool success) => {
			Debug.Log("AchLoad " + achId + ": " + success);
		});
	}
	
	public void RestorePurchase()
	{
	}
	
	public void Buy(ShopItem s)
	{
		int idInListItem = s.idItemInList;

		// Price of the next level, using the same formula as Start and UpdateShop.
		int numCostItem = (int)(ShopItemsData[idInListItem].start_price * Mathf.Pow(ShopItemsData[idInListItem].multiplicator, CurrentBuysBoost[idInListItem] + 1));
		
		// Needs both enough stars and a level below max_level. If either fails, nothing is bought,
		// but stars and levels are still saved and the labels redrawn.
		if(gold >= numCostItem && ShopItemsData[idInListItem].max_level > CurrentBuysBoost[idInListItem])
		{
			AchLoad("desher_fb", 100.0f);
			gold -= numCostItem;
			
			CurrentBuysBoost[idInListItem]++;
			switch (idInListItem) {
			case 0: 
				RocketCount = CurrentBuysBoost[idInListItem];
				PlayerPrefs.SetInt ("RocketCount", RocketCount);
				AchLoad("desher_hs", 100.0f);
				break;
			case 1: 
				ScooterSpeedBonus = CurrentBuysBoost[idInListItem] * 1.0f;
				PlayerPrefs.SetFloat ("ScooterSpeedBonus", ScooterSpeedBonus);
				AchLoad("desher_hs", 100.0f);
				break;
			case 2: 
				ElfType = CurrentBuysBoost[idInListItem];
				PlayerPrefs.SetInt ("ElfType", ElfType);
				AchLoad("desher_hs", 100.0f);
				break;
			case 3: 
				SaveSecondsAbs = (int)Mathf.Pow (2, 1 + CurrentBuysBoost[idInListItem] * 0.8f);
				PlayerPrefs.SetInt ("SaveSecondsAbs", SaveSecondsAbs);
				AchLoad("desher_4", 100.0f);
				break;
			case 4: 
				SaveSecondsRlt = CurrentBuysBoost[idInListItem] * 0.2f;
				PlayerPrefs.SetFloat ("SaveSecondsRlt", SaveSecondsRlt);
				break;
			}
			// Records the purchase: the player's guid (or "none"), item code, new level and stars
			// paid.
			StartCoroutine ("ShopRecord", "guid_author=" + PlayerPrefs.GetString ("desher_guid", "none") + "&code_item=" + ShopItemsData[idInListItem].code + "&level_item=" + CurrentBuysBoost[idInListItem] + "&stars_count=" + numCostItem + "&keys_count=0");
		}
		
		PlayerPrefs.SetInt ("stars", gold);
		
		SaveShopState(ShopItemsData);		
		UpdateShop(ShopItemsData);
	}
	
	/// <summary>
	/// Deducts a caller-given cost without touching any level, and returns true only when the stars
	/// covered it.
	/// </summary>
	public bool BuyWithCost(ShopItem s, int cost)
	{
		bool success = false;
		
		// As in Buy, the stars must cover the cost, and no level changes here.
		if(gold >= cost)
		{
			AchLoad("desher_fb", 100.0f);
			success = true;
			gold -= cost;
		}
		
		PlayerPrefs.SetInt ("stars", gold);
		
		SaveShopState(ShopItemsData);		
		UpdateShop(ShopItemsData);
		
		
		return success;
	}
	
	public void BuyStars(ShopItem s)
	{
		// Here idItemInList indexes the nine store products, 0 to 8.
		StoreBilling.purchaseProduct(StoreItemsData[s.idItemInList].code);
	}
	
	public event System.Action ErrorPurchase;
	public event System.Action NotPurchase;
	
	/// <summary>
	/// Appends each failure to infolabel instead of replacing its text.
	/// </summary>
	void purchaseFailedEvent(string error){
		Debug.Log ("purchaseFailedEvent: " + error);
		infolabel.text = infolabel.text + " purchaseFailedEvent: " + error;
	}
	
	/// <summary>
	/// The handler stays subscribed while enabled, and OnDisable removes it and saves stars and
	/// keys.
	/// </summary>
	void OnEnable()
	{
		StoreBilling.purchaseFailedEvent += purchaseFailedEvent;
	}
	
	void OnDisable()
	{
		StoreBilling.purchaseFailedEvent -= purchaseFailedEvent;
		PlayerPrefs.SetInt ("stars", gold);
		PlayerPrefs.SetInt ("KeysCount", KeysCount);
		
	}
	
	// Update is called once per frame
	void Update () {
	}

}
