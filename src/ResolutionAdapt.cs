/*
 * Sizes four menu sprites on start to the full screen width and a quarter of the screen height,
 * giving their box colliders the same size so the tappable area matches each sprite.
 */
using UnityEngine;

public class ResolutionAdapt : MonoBehaviour
{
	[ExecuteInEditMode]
	public UISprite ScoreSprite;
	public UISprite PlaySprite;
	public UISprite ShopSprite;
	public UISprite AuthorsSprite;

	// Use this for initialization
	void Start ()
	{
		ScoreSprite.width = Screen.width;
		// This uses integer division, so a 1080-pixel-high screen gives each sprite a height of
		// 270.
		ScoreSprite.height = Screen.height / 4;
		ScoreSprite.gameObject.GetComponent<BoxCollider> ().size = new Vector3 (Screen.width, Screen.height / 4, 0);

		PlaySprite.width = Screen.width;
		PlaySprite.height = Screen.height / 4;
		PlaySprite.gameObject.GetComponent<BoxCollider> ().size = new Vector3 (Screen.width, Screen.height / 4, 0);

		ShopSprite.width = Screen.width;
		ShopSprite.height = Screen.height / 4;
		ShopSprite.gameObject.GetComponent<BoxCollider> ().size = new Vector3 (Screen.width, Screen.height / 4, 0);

		AuthorsSprite.width = Screen.width;
		AuthorsSprite.height = Screen.height / 4;
		AuthorsSprite.gameObject.GetComponent<BoxCollider> ().size = new Vector3 (Screen.width, Screen.height / 4, 0);
	}

	// Update is called once per frame
	void Update ()
	{
	}
}
