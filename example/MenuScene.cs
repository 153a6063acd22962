// The menu scene, built in code: the main panel's four buttons sized by ResolutionAdapt, the score
// panel with ShowScores, the shop, the authors panel, QuitController and AdController.
using UnityEngine;
using static Build;

public static class MenuScene
{
	/// <summary>
	/// Every panel hangs under one Anchor, so ShopBuild can add its shop panel beside them.
	/// </summary>
	public static void Create()
	{
		Make("ResetTimeScale").AddComponent<ResetTimeScale>();
		Make("AdController").AddComponent<AdController>();
		Make("QuitController").AddComponent<QuitController>();

		// The innermost Make runs first, which gives the chain UI Root (2D), then Camera, then
		// Anchor; the call returns the Anchor.
		GameObject anchor = Make("Anchor", Make("Camera", Make("UI Root (2D)")));
		GameObject main = Make("Panel - Main", anchor);
		ResolutionAdapt adapt = main.AddComponent<ResolutionAdapt>();
		adapt.ScoreSprite = Button("Button - Score", main);
		adapt.PlaySprite = Button("Button - Play", main);
		adapt.ShopSprite = Button("Button - Shop", main);
		adapt.AuthorsSprite = Button("Button - Authors", main);

		// The score and authors panels start inactive, so only the main panel shows at load.
		GameObject score = Make("Panel - Score", anchor, active: false);
		ShowScores scores = score.AddComponent<ShowScores>();
		scores.myrank = Label("Label - My Rank", score);
		scores.myscore = Label("Label - My Score", score);
		// The top5name and top5score arrays are indexed without being created here, so ShowScores
		// must supply arrays of at least five entries.
		for (int i = 0; i < 5; i++)
		{
			scores.top5name[i] = Label("Label - Name " + (i + 1), score);
			scores.top5score[i] = Label("Label - Score " + (i + 1), score);
		}
		scores.top5_url = Server + "top5.txt";
		scores.getrank_url = Server + "get_rank.php";

		GameObject authors = Make("Panel - Authors", anchor, active: false);
		Label("Label - Authors", authors, "Authors");

		// The shop is created with its own panel under the same anchor, then given the menu
		// panels.
		Shop shop = ShopBuild.Make(anchor, Make("Shop"));
		shop.mainPanel = main;
		shop.scorePanel = score;
		shop.authorsPanel = authors;
	}

	static UISprite Button(string name, GameObject parent)
	{
		UISprite sprite = Sprite(name, parent);
		// The BoxCollider keeps its default size.
		sprite.gameObject.AddComponent<BoxCollider>();
		return sprite;
	}
}
