// The menu scene's jobs, played through the scene the player builds, with the game server
// stand-in running in-process.
using System.Net.Http;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Reads the text of a shop item's Buy label, such as "Buyed" once No Ads is owned.
	/// </summary>
	static string Buy(string item) => Play.Label("Panel - Shop/" + item + "/Buy");

	[Fact]
	public void ButtonsTakeTheScreenWidthAndAQuarterOfItsHeightAndTimeRunsAgain()
	{
		// Time is stopped before the load so the last assert shows that loading the menu sets
		// timeScale back to 1.
		Time.timeScale = 0;
		Screen.width = 800;
		Screen.height = 600;
		Play.Load("menu");
		Engine.Frame();
		UISprite play = Play.Find("Button - Play").GetComponent<UISprite>();
		Assert.Equal(800, play.width);
		// 150 is a quarter of the 600 screen height, and the box collider takes the sprite's size.
		Assert.Equal(150, play.height);
		Assert.Equal(new Vector3(800, 150, 0), play.GetComponent<BoxCollider>().size);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TheScorePanelShowsTheTopFiveAndTheOwnRankFromTheServer()
	{
		// Posts scores 900001 to 900006 for m2player1 to m2player6. The own best of 900004 then
		// ranks third, behind 900006 and 900005. The fifth of the top five is m2player2 with
		// 900002.
		using (HttpClient http = new HttpClient())
			for (int i = 1; i <= 6; i++)
				http.GetStringAsync(Play.Server + "add_score.php?guid_author=m2player" + i + "&score=" + (900000 + i)).Wait();
		Play.Load("menu", 1, () => PlayerPrefs.SetInt("MaxTotalPath", 900004));
		Engine.Frame();
		Play.Do("show Panel - Score");
		// A coroutine that yields a WWW resumes one frame later, so two frames let the score reply
		// reach the labels.
		Engine.Frame(2);
		Assert.Equal("1. m2player6", Play.Label("Label - Name 1"));
		Assert.Equal("900006", Play.Label("Label - Score 1"));
		Assert.Equal("5. m2player2", Play.Label("Label - Name 5"));
		Assert.Equal("#3", Play.Label("Label - My Rank"));
		Assert.Equal("YOU: 900004", Play.Label("Label - My Score"));
	}

	[Fact]
	public void ABoostIsBoughtWithEnoughStarsAndRecordedOnTheServer()
	{
		Play.Load("menu", 1, () => PlayerPrefs.SetInt("stars", 500));
		Play.Do("show Panel - Shop");
		string output = Play.Output(() => { Play.Do("click Boost 0"); Engine.Frame(2); });
		Assert.Equal("1/4", Play.Label("Boost 0/Levels"));
		// 500 stars minus the first level's price of 110 leaves the 390 shown, and the next level
		// costs 242.
		Assert.Equal("242", Play.Label("Boost 0/Cost"));
		Assert.Equal("390", Play.Label("Panel - Shop/Score - Label/UILabel - Shop Count Stars"));
		Assert.Equal(1, Shop.RocketCount);
		Assert.Contains("www: ok", output);
		Play.Do("click Boost 2");
		Assert.Equal("0/2", Play.Label("Boost 2/Levels"));
		Assert.Equal(390, Shop.gold);
		// ReCount undoes the purchase: Boost 0 drops back to 0/4 and the 110 stars return, giving
		// 500.
		Play.Do("press Shop ReCount");
		Assert.Equal("0/4", Play.Label("Boost 0/Levels"));
		Assert.Equal(500, Shop.gold);
		// The refund and the keys held last into the next session.
		Shop.KeysCount = 2;
		Program.End();
		// Program.Load is called directly, not Play.Load, so the preferences are not reopened and
		// the refund and keys carry over.
		Program.Load("menu");
		Play.Do("show Panel - Shop");
		Assert.Equal("500", Play.Label("Panel - Shop/Score - Label/UILabel - Shop Count Stars"));
		Assert.Equal("2", Play.Label("Panel - Shop/Score - Label/UILabel - Shop Count Keys"));
	}

	[Fact]
	public void StarsExactlyAtThePriceBuy()
	{
		// 110 is exactly the first Boost 0 price, as the 500 to 390 case shows, so the purchase
		// goes through and leaves 0.
		Play.Load("menu", 1, () => PlayerPrefs.SetInt("stars", 110));
		Engine.Frame();
		Play.Do("show Panel - Shop");
		Play.Do("click Boost 0");
		Assert.Equal("1/4", Play.Label("Boost 0/Levels"));
		Assert.Equal(0, Shop.gold);
	}

	[Fact]
	public void NoAdsBoughtWithStarsStopsTheAds()
	{
		Play.Load("menu", 1, () => PlayerPrefs.SetInt("stars", 20000));
		Play.Do("click No Ads");
		Assert.Equal("Buyed", Buy("No Ads"));
		Assert.Equal(0, Shop.gold);
		Play.Do("hide Panel - Shop");
		// With the shop hidden, Escape asks to quit, which shows a full-screen ad unless No Ads is
		// owned.
		Assert.DoesNotContain("Ad:", Play.Output(() => Play.Do("key Escape")));
		Program.Load("menu");
		Engine.Frame();
		Play.Do("show Panel - Shop");
		Assert.Equal("Buyed", Buy("No Ads"));
	}

	[Fact]
	public void AStorePackAnswersUnpaidAndCreditsNothing()
	{
		Play.Load("menu", 1, () => { PlayerPrefs.SetInt("stars", 5); PlayerPrefs.SetInt("StarsAdd", 2); });
		Play.Do("show Panel - Shop");
		// Store 8 leaves the Info label empty, while Store 2 reports an unpaid failure and the 5
		// stars stay as they are.
		Play.Do("click Store 8");
		Assert.Equal("", Play.Label("Panel - Shop/Info"));
		Play.Do("click Store 2");
		Assert.Contains("purchaseFailedEvent: unpaid: desher_bxos", Play.Label("Panel - Shop/Info"));
		Assert.Equal(5, Shop.gold);
	}

	[Fact]
	public void EscapeClosesASubPanelThenAsksToQuit()
	{
		Play.Load("menu");
		Engine.Frame();
		Play.Do("hide Panel - Main");
		Play.Do("show Panel - Shop");
		Play.Do("key Escape");
		Assert.True(Play.Find("Panel - Main").activeSelf && !Play.Find("Panel - Shop").activeSelf);
		// The four frames let the ad and the quit dialog appear before the output is read.
		string output = Play.Output(() => { Play.Do("key Escape"); Engine.Frame(4); });
		Assert.Contains("Ad: full-screen ad shows", output);
		Assert.Contains("Dialog: Quit!", output);
		Play.Do("answer no");
		Assert.False(Application.isQuitting);
		// Answering no keeps the game running, so a second Escape opens the dialog again.
		Play.Do("key Escape");
		Engine.Frame(4);
		Play.Do("answer yes");
		Assert.True(Application.isQuitting);
	}

	[Fact]
	public void AchievementsAreReportedAndRefusedWithNobodySignedIn()
	{
		Play.Load("menu", 1, () => PlayerPrefs.SetInt("stars", 500));
		Engine.Frame();
		Play.Do("show Panel - Shop");
		// The Social stub refuses every report, so each achievement check prints False.
		string output = Play.Output(() => Play.Do("click Boost 0"));
		Assert.Contains("AchLoad desher_fb: False", output);
		Assert.Contains("AchLoad desher_hs: False", output);
	}
}
