/*
 * On each enable, shows the best run saved locally under MaxTotalPath and fetches the player's
 * rank and the top-five table from the server.
 */
using UnityEngine;
using System.Collections;

public class ShowScores : MonoBehaviour {
	public UILabel myrank;						
	public UILabel myscore;
	
	public UILabel[] top5name = new UILabel[5];
	public UILabel[] top5score = new UILabel[5];
	
	
	public string top5_url = "http://game-server.example/desher_server/top5.txt";
	public string getrank_url = "http://game-server.example/desher_server/get_rank.php";
	
	// Use this for initialization
	void Start () {
	    
	}
	
	void OnEnable () {
		StartCoroutine("TOP5");
		string max_r = PlayerPrefs.GetInt ("MaxTotalPath", 1).ToString ();
		myscore.text = "YOU: " + max_r;
		StartCoroutine("GetRank", "current_record=" + max_r);
	}
 
	IEnumerator GetRank (string max_r) {
		WWW www = new WWW (getrank_url + "?" + max_r);
 		yield return www;    
		myrank.text = "#" + www.text;
	}
	
	IEnumerator TOP5 () {
	    WWW www = new WWW(top5_url);
	   	yield return www;
	    	
		// The reply is "name;score;" pairs. "a;10;b;20;" splits into five parts, so (5-1)/2 = 2
		// rows are filled.
		string[] words = www.text.Split(";"[0]);
		for (int i=0; i < (words.Length - 1) / 2; i++) {
			top5name[i].text = (i + 1) + ". " + words[i*2];
			top5score[i].text = words[i*2 + 1];
		}
	}

	// Update is called once per frame
	void Update () {
	}
}
