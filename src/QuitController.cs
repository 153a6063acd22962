/*
 * Handles the Escape (Android back) key in every scene from one persistent object. In the run
 * scene it pauses the character unless the main or shop panel is open. Elsewhere it either closes
 * the side panels and shows the main panel, or, when the main panel already shows, shows an ad and
 * then a quit dialog.
 */
using UnityEngine;

public class QuitController : MonoBehaviour
{
	/// <summary>
	/// The character.
	/// </summary>
	private Character character;
	private Shop shop;
	private static QuitController instance;

	private void Awake ()
	{
		// Kept alive across scene loads so Escape is handled in every scene by this one object; a
		// copy that a scene loaded later brings is destroyed.
		if (instance != null) {
			Destroy (gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad (gameObject);
	}

	private void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {	//escape

			if (Application.loadedLevelName == "run_scene") {	//in run scene

				// Unity also reports a destroyed object as null, so a reloaded scene gets a fresh
				// lookup.
				if (character == null) {
					character = FindObjectOfType<Character> ();
				}

				shop = FindObjectOfType<Shop> ();

				if (!shop.mainPanel.activeSelf && !shop.shopPanel.activeSelf) {
					character.clickPause ();
				}

			} else {

				shop = FindObjectOfType<Shop> ();
				bool open = true;

				if (!shop.mainPanel.activeSelf) {
					open = false;

					shop.scorePanel.SetActive (false);
					shop.shopPanel.SetActive (false);
					shop.authorsPanel.SetActive (false);
				}

				if (open) {
					Singleton<AdController>.Instance.ShowAdFullScreen ();

					// The dialog opens 0.12 s after the ad call, invoked by method name.
					Invoke ("ShowMessageQuit", 0.12f);
				} else {
					shop.mainPanel.SetActive (true);
				}

			}

		}
	}

	private void Quit ()
	{
		Application.Quit ();
	}

	private void ShowMessageQuit ()
	{
		AndroidDialog dialog = AndroidDialog.Create ("Quit!", "Are you want to quit?", "Yes", "No");
		// Both outcomes share one handler, which unsubscribes itself from both.
		dialog.addEventListener ("complete", OnDialogClose);
		dialog.addEventListener ("close", OnDialogClose);
	}

	void OnDialogClose (CEvent e)
	{
		(e.dispatcher as AndroidDialog).removeEventListener ("complete", OnDialogClose);
		(e.dispatcher as AndroidDialog).removeEventListener ("close", OnDialogClose);

		switch ((AndroidDialogResult)(int)e.data) {
		case AndroidDialogResult.YES:
			Quit ();
			break;
		case AndroidDialogResult.NO:
			break;
		}
	}
}
