/*
 * Shop entry button that routes clicks to the shop's purchase method for its section. For the
 * no-ads item it saves the purchase in PlayerPrefs under "ads" and restores it on Awake.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour
{
	//Данные объекта и текущего секшена
	public enum ShopSection {boosts, characters, store, no_ads};
	
	public Shop localshop;			//Ссылка на шоп
	public int idItemInList;		//Айдишник объекта
	
	public ShopItem.ShopSection section;
	
	public UILabel TitleLabel;		//Текст с лейблом
	public UILabel CostLabel;
	public UILabel BuyLabel;
	public UILabel LevelsLabel;			//Следует писать через ";" количество в формате 10;20;25 etc.
	
	public UISprite ItemSprite;
	public UISprite CurrencySprite;
	
	public UIScrollView scrollView;	//Скроллвью, на который можно пережать к-ко всего
	
	void Awake()
	{
		if(section == ShopItem.ShopSection.no_ads)
		{
			int buyed = PlayerPrefs.GetInt("ads", 0);
			if(buyed == 1)
			{
				AdController.Instance.IsDisabledAds = true;
				BuyLabel.text = "Buyed";
				PlayerPrefs.SetInt("ads", 1);
				PlayerPrefs.Save();
			}
		}
	}

	void Update()
	{
		// Store item 8 shows as bought while Shop.StarsAdd is above 1.
		if(section == ShopItem.ShopSection.store && idItemInList == 8 && Shop.StarsAdd > 1)
			BuyLabel.text = "Buyed";
	}
	
	
	void OnClick()
	{
		// A store item titled "Double stars" ignores clicks once Shop.StarsAdd is above 1.
		if(section == ShopItem.ShopSection.store && TitleLabel.text == "Double stars") if(Shop.StarsAdd > 1) return;
		switch(section)
		{
			
			case ShopItem.ShopSection.boosts:
			{
			localshop.Buy(this);
			}	
			break;
			
			case ShopItem.ShopSection.characters:
			{
			}
			break;
			
			case ShopItem.ShopSection.store:
			{	
				localshop.BuyStars(this);
			}
			break;
			
			case ShopItem.ShopSection.no_ads:
			{
			if(AdController.Instance.IsDisabledAds) return;
				// The flag is set and saved only when BuyWithCost succeeds at a cost of 20000, so
				// a failed purchase leaves ads enabled.
				if(localshop.BuyWithCost(this, 20000))
				{
					AdController.Instance.IsDisabledAds = true;
					BuyLabel.text = "Buyed";
					PlayerPrefs.SetInt("ads", 1);
					PlayerPrefs.Save();
				}
			}
			break;
		}
	}
	
}
