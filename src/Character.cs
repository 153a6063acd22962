/*
 * Runs a lane-based runner round: it moves the player along a path, spawns pooled obstacles and
 * pickups ahead of it, and runs a countdown that ends the round. Start fills pools of inactive
 * obstacles, stars, scooters and rockets, caches UI widgets and resets the counters. Update
 * advances currentPathPoint from the RunPathController speed, keeps each lane's pending obstacle
 * in the Dv/Tv/Gv grids, drops star groups at 12-point marks, and handles the timer, key offer and
 * end screen. Input methods change lane, height or RunType, and coroutines animate vertical motion
 * and the timed return to normal running. ReplayGame deactivates the pools and resets the same
 * state Start sets, and many counters are static so other scripts share them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class Character : MonoBehaviour
{



	/// <summary>
	/// These match the names Unity gives instantiated vehicle prefabs, because instantiation
	/// appends "(Clone)" to the prefab name.
	/// </summary>
	public const string JEEP="Jeep(Clone)", SEDANGREEN="SedanGreen(Clone)", SEDANORANGE="SedanOrenge(Clone)", SEDANPURPLE="SedanPurpl(Clone)", SNOWCAR="SnowCar(Clone)", TRAILERSNOWCAR="TrailerSnowCar(Clone)", TRUCKGREEN="TruckGreen(Clone)", TRUCKRED="TruckRed(Clone)", TRUCKYELLOW="TruckYellow(Clone)";
	/// <summary>
	/// Cell markers for Tv: MOVE marks a moving obstacle, STAY a stationary one, and EMPTY a lane
	/// with no pending obstacle.
	/// </summary>
	public const char MOVE='M', STAY='S', EMPTY='-';
	/// <summary>
	/// Each JumpLeft or JumpRight moves m_trackType one step, and OnChangeTrack maps it to
	/// m_verticalTracers index 0, 1 or 2.
	/// </summary>
	public enum TrackType
	{
		TT_LEFT,
		TT_MIDDLE,
		TT_RIGHT
	}

	/// <summary>
	/// SetRunType switches between these modes, and each mode other than RT_NORMAL sets a timer
	/// that later reverts to RT_NORMAL.
	/// </summary>
	public enum RunType
	{
		RT_NORMAL,
		RT_MOTOROLLER,
		RT_ROKET,
		RT_ELF
	}


/// <summary>
/// Columns are lanes 0..2, and SetObstacle receives them as trackIndex k+1, that is 1..3. Start and
/// ReplayGame zero every cell.
/// </summary>
public float[,] Dv =  new float[,] {{0,0,0,},{0,0,0,}};
public char[,] Tv =  new char[2,3];
public GameObject[,] Gv = new GameObject[,] {{null,null,null,},{null,null,null,}};
/// <summary>
/// Hv is added to currentPathPoint to place spawns beyond the player. He-Hv caps the random gap
/// between obstacles, and S is added to the neighbour lanes' distance as the minimum gap.
/// horizontalOffset is the sideways distance between lanes. OnGUI keeps S &lt;= Hv &lt;= He.
/// </summary>
public float Hv = 60f, He = 100f, S = 10f, horizontalOffset = 1f;
/// <summary>
/// These are percent chances tested with Random.Range(0,100) &lt; value. ObsProportional picks a
/// stationary obstacle over a moving one, PrizeDensity gives a prize to an obstacle that has a
/// prize pivot, and StarsDensity starts a star group at a 12-point mark.
/// </summary>
int ObsProportional = 5,PrizeDensity = 50,StarsDensity = 25;
/// <summary>
/// Start fills these slots as left, center and right from each tracer's typePlacement. A placement
/// with no tracer leaves its slot null.
/// </summary>
VerticalTracer[] m_verticalTracers = new VerticalTracer[3];

	public Camera _MainCamera;

	public AnimationClip animationRun;
	public AnimationClip animationJump1;
	public AnimationClip animationJump2;
	public AnimationClip animationJump3;
	public AnimationClip animationSlideLeft;
	public AnimationClip animationSlideRight;
	public AnimationClip animationSlideDown;

	public AnimationClip animationMotorollerPickUp;
	public AnimationClip animationMotorollerRun;
	public AnimationClip animationMotorollerJump;
	public AnimationClip animationMotorollerSlideLeft;
	public AnimationClip animationMotorollerSlideRight;
	public AnimationClip animationMotorollerSlideDown;

	public AnimationClip animationRoketRun1;
	public AnimationClip animationRoketRun2;
	public AnimationClip animationRoketJump1;
	public AnimationClip animationRoketJump2;
	public AnimationClip animationRoketSlideLeft1;
	public AnimationClip animationRoketSlideLeft2;
	public AnimationClip animationRoketSlideRight1;
	public AnimationClip animationRoketSlideRight2;

	public AnimationClip animationElfFly;

	public AnimationClip animationHeadOnCollision;
	public AnimationClip animationRightSideCollision;
	public AnimationClip animationLeftSideCollision;
	public AnimationClip animationMotoRightSideCollision;
	public AnimationClip animationMotoLeftSideCollision;
	public AnimationClip animationRocket_01_RightSideCollision;
	public AnimationClip animationRocket_01_LeftSideCollision;
	public AnimationClip animationRocket_02_RightSideCollision;
	public AnimationClip animationRocket_02_LeftSideCollision;

	public GameObject motoroller;
	public GameObject roket;
	public GameObject elf;

	public RunType m_runType = RunType.RT_NORMAL;

	public GameObject model;

	public Transform transformHorizontal;
	public Transform transformVertical;

	public iTween.EaseType jumpSideEasyType;
	public iTween.EaseType jumpUpEasyType;
	public iTween.EaseType jumpDownEasyType;
	

	private Transform m_transform;
	private Transform start_transform;
		
	public float jumpSideTime;

	public event Action<TrackType> OnChangeTrackEvent;

	public LayerMask maskCheckObstacleOnTrack;

	/// <summary>
	/// Holds the lane's tracer, whose local y is the ground height that Update follows while
	/// grounded and GravityCoroutine lands on.
	/// </summary>
	private TrackType m_trackType;
	private VerticalTracer m_verticalTracer;

	public float jumpMaxSpeed;
	public float jumpAcceleration;

	/// <summary>
	/// GravityCoroutine adds this extra ground height to the tracer height. Update clears it
	/// whenever CharacterTrigger.countCollider is 0.
	/// </summary>
	public static float onRoof = 0;
	/// <summary>
	/// Cleared when a jump or fall starts and set again when GravityCoroutine lands, so JumpUp,
	/// LongJumpUp, SlideDown and PushElf only act while it is true.
	/// </summary>
	public static bool m_isContactGround;
	private bool m_isSlideDown;


	/// <summary>
	/// Start fills these iTween argument tables once with Hashtable.Add, which throws on a
	/// duplicate key. The lane moves later overwrite only the "position" entry.
	/// </summary>
	private Hashtable m_argMoveHorizontal = new Hashtable();
	private Hashtable m_argMoveJumpUp = new Hashtable();




	

	public GameObject[] obstaclePrefabs;
	public GameObject[] moveObstaclePrefabs;

	public GameObject[] CheckPointObstaclePrefabs;


	public GameObject starPrefab;
	public GameObject motorollerPrefab;
	public GameObject roketPrefab;
	public GameObject DesherModel;

	public static int CountPrizes = 0;
	public static int CountStars = 0;

	public static bool expertMode = false;


	/// <summary>
	/// Pools of pre-instantiated objects that are activated for reuse; checkObstacle and ReplayGame
	/// deactivate them again.
	/// </summary>
	private GameObject[] StayObstacle;
	private GameObject[] MoveObstacle;
	private GameObject CheckPointObstacle;

	/// <summary>
	/// StayCountObstacle sets the size of the stationary pool. Start overwrites MoveCountObstacle
	/// with ten entries per moving prefab.
	/// </summary>
	public int StayCountObstacle = 30;
	public int MoveCountObstacle = 150;
	/// <summary>
	/// The player's fractional index into GeneratorLocation.Instance.path. Its integer part selects
	/// path points, and Update advances it by speed*deltaTime*2 each frame.
	/// </summary>
	public float currentPathPoint = 0;

	/// <summary>
	/// last_star_pos keeps a 12-point mark from producing a second star group on later frames that
	/// round to the same mark.
	/// </summary>
	private float last_star_pos = 0;
	private int last_star_track = 2;


	/// <summary>
	/// Fixed pool sizes: 100 stars, 6 scooters and 6 rockets. SetBonus places nothing once every
	/// entry is active.
	/// </summary>
	private GameObject[] m_stars = new GameObject[100];
	private GameObject[] m_motorollers = new GameObject[6];
	private GameObject[] m_rokets = new GameObject[6];

	/// <summary>
	/// Path point of the last scooter or rocket pickup. A new one appears only after
	/// currentPathPoint passes it by more than 100.
	/// </summary>
	private int last_speed_pos = 0;
	

	/// <summary>
	/// Checkpoint state. The next checkpoint sits at LastStartPoint+PathToCheckPoint, and each
	/// UpgradeCheckpoint adds 16 to the stretch: the first checkpoint is at 40, then 40+56=96, then
	/// 96+72=168.
	/// </summary>
	private bool VisibleCheckPoint = false;
	private int NChPoint = 0, LastStartPoint = 0, PathToCheckPoint = 40, BonusSecond = 15, LastObsProp = 10;

	private RunPathController m_runPathController;

	public GameObject guipanel,shoppanel;
	public Shop shop;
	public GameObject shopboostpanel, shoppersonpanel, shopstorepanel;

	public GameObject endgamepanel, gamepausepanel, keypanel;
	private int MaxTotalPath;


	
	public GUISkin DesherSkin;
	
			/// <summary>
			/// Start looks these labels up by name, and Update writes distance, stars and time into
			/// them every frame.
			/// </summary>
			UILabel LabelTotalPath,LabelStars,LabelRating,LabelTime,LabelEnd;

	private bool GamePause = false;

	/// <summary>
	/// The fraction of elf flight left. PushElf sets it to 1, and Update drains it into the elf bar
	/// while flying.
	/// </summary>
	public static float tempSliderValue = 0;

	
	public AudioClip pickup_coin;
	public AudioClip jump;
	public AudioClip hit;
	public AudioClip run_checkpoint;
	public AudioClip head1;
	public AudioClip head2;
	public AudioClip rocketpickup;
	public AudioClip rocketexpl;
	public AudioClip usualjump;

	public GameObject effect_elf;
	public GameObject effect_rocket;
	public GameObject effect_snow;
	public GameObject effect_stun1;
	public GameObject effect_stun2;


	public GameObject effect_exploses;



	/** Статистика **/
	public string add_score_url = "http://stats.example/desher_server/add_score.php";
	/// <summary>
	/// AddStat appends "?" and the query string to this address.
	/// </summary>
	public string add_stat_url = "http://stats.example/desher_server/add_stat.php";

	/// <summary>
	/// TimeToFinish is the countdown in seconds. Start sets it to 5, ReplayGame to 15, and
	/// UpgradeCheckpoint and KeySaveRecord add to it.
	/// </summary>
	public static float TimeOnRound = 15, TimeToFinish = 15;
	public static bool SaveRocket = true;
	/// <summary>
	/// When true, UpgradeCheckpoint carries a share of the remaining seconds into the next stretch.
	/// </summary>
	public static bool SaveSecondsMode = true;
	public static string left_track_col = string.Empty;
	public static string center_track_col = string.Empty;
	public static string right_track_col = string.Empty;
	/// <summary>
	/// Start loads this from PlayerPrefs, where the default "send" turns it on. It decides which
	/// request the end of a round sends.
	/// </summary>
	public static bool SendStatistics = true;
	/// <summary>
	/// The target field of view that Update eases the camera toward. SetRunType sets it to 58 for
	/// running and 85 for the boosted modes.
	/// </summary>
	int distanceFoV = 58;

	/// <summary>
	/// Sets the order in which Update visits lanes: true gives 0,1,2 and false gives 2,1,0.
	/// </summary>
	private bool forwardTrackOrder = true;

/// <summary>
/// Start sets this to 0 or 1, and it then chooses between the two rocket animation sets for the
/// whole round.
/// </summary>
int randomanimation=0;





					public static bool snd;

	/// <summary>
	/// Rockets PushRocket can still use this round. Start resets it to 0.
	/// </summary>
	public static int CurrentRocketCount;

	
    /// <summary>
    /// Sends a GET request with the parameters appended as they are, so callers must pass an
    /// already encoded query. The coroutine waits for the response and logs its text.
    /// </summary>
    IEnumerator AddScore(string paramaters)
    {
		WWW www = new WWW(add_score_url+"?"+paramaters);
        yield return www;
		Debug.Log("add_score: "+www.text);
    }

    IEnumerator AddStat(string paramaters)
    {
	Debug.Log(add_stat_url+"?"+paramaters);
	WWW www = new WWW(add_stat_url+"?"+paramaters);
        yield return www;
		Debug.Log("add_stat: "+www.text);
    }




	/// <summary>
	/// Looks up both bars at once but disables their slider components only after the frame ends.
	/// Code elsewhere still writes their sliderValue directly.
	/// </summary>
	IEnumerator SlidersOff() {
		UISlider ElfBar=GameObject.Find("Progress Bar - Elf").GetComponent<UISlider>();
		UISlider RocketBarMax=GameObject.Find("Progress Bar - Rocket Max").GetComponent<UISlider>();
	
		yield return new WaitForEndOfFrame();
		
		ElfBar.enabled=false;
		RocketBarMax.enabled=false;
	}

	private UISprite Elf_FG;
	private UISprite RocketBarMax_FG;
	private UISprite RocketBar_BG;

	public AudioListener LocalAudio;
	public AudioSource music;



			/// <summary>
			/// Applies the stored sound setting to the music before Start runs.
			/// </summary>
			void Awake() {
	SoundOnOff();
	}


	/// <summary>
	/// The order matters here: the pools and the checkpoint object must exist before SetObstacle is
	/// called, and the grids are cleared before Update can read them.
	/// </summary>
	void Start () {

		// Started by name, so it keeps running even though this component is disabled further
		// down; disabling a component does not stop its coroutines.
		StartCoroutine("SlidersOff");

		Elf_FG=GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - GUI/Progress Bar - Elf/Foreground").GetComponent<UISprite>();
		RocketBarMax_FG=GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - GUI/Progress Bar - Rocket Max/Foreground").GetComponent<UISprite>();
		RocketBar_BG=GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - GUI/Progress Bar - Rocket/Foreground").GetComponent<UISprite>();

					Debug.Log ("Sound: "+snd);


randomanimation=UnityEngine.Random.Range(0, 2);

		SendStatistics = (PlayerPrefs.GetString("DesherSendStatistics", "send") == "send")?true:false;
		Debug.Log("SENDSTAT: "+SendStatistics.ToString());

		// The default of 1 means any distance above 1 counts as a new best at the end of the
		// round.
		MaxTotalPath = PlayerPrefs.GetInt("MaxTotalPath", 1);
		ShowKeyChoice = false;

		currentPathPoint=0;
		last_star_pos = 0;
		last_star_track = 2;
		last_speed_pos = 0;

		CollisionCount = 0;
		st_jumps_over_car = 0;
		SideCollision = false;
		
		st_rockets = 0;
		st_motos = 0;
		st_elf_fly_times = 0;
		st_elf_fly_seconds = 0;
		st_rockets_fly = 0;
		st_time_run = 0;
		st_side_col = 0;
		st_head_col = 0;
		st_jumps_count = 0;

		st_jumps_over_car = 0;

		st_slide_count = 0;
		st_slide_good = 0;

		CountPrizes = 0;
		CountStars = 0;
		TimeOnRound = 15f;
		TimeToFinish = 5f;
		VisibleCheckPoint = false;
		NChPoint = 0;
		LastStartPoint = 0;
		PathToCheckPoint = 40;
		BonusSecond = 15;

		// Start ends with a 5-second clock, unlike the 15 seconds ReplayGame sets.
		TimeOnRound = 15;
		TimeToFinish = 5;
		Time.timeScale = 1;
		CurrentRocketCount=0;

		start_transform = transform;
		m_transform = start_transform;

		m_isContactGround = true;

		m_runType = RunType.RT_NORMAL;
		m_runPathController = GetComponent<RunPathController>();

		// Update, OnGUI and LateUpdate stay off until another script enables the component, and
		// enabling it then runs OnEnable.
		this.enabled = false;
		
		// The lateral move uses the ease and time set in the inspector. The upward move uses fixed
		// easeOutCubic over 0.4 s.
		m_argMoveHorizontal.Add("islocal", true);
		m_argMoveHorizontal.Add("easetype", jumpSideEasyType);
		m_argMoveHorizontal.Add("time", jumpSideTime);
		
		m_argMoveJumpUp.Add("islocal", true);
		m_argMoveJumpUp.Add("easetype", iTween.EaseType.easeOutCubic);
		m_argMoveJumpUp.Add("time", 0.4f);
		
		m_trackType = TrackType.TT_MIDDLE;
		

		// Tracers are matched by placement, not by child order.
		VerticalTracer[] vTracers = GetComponentsInChildren<VerticalTracer>();
		foreach(VerticalTracer vTracer in vTracers)
		{
			switch(vTracer.typePlacement)
			{
			case VerticalTracer.T_PLACEMENT.T_LEFT:
				m_verticalTracers[0] = vTracer;
				break;
			case VerticalTracer.T_PLACEMENT.T_CENTER:
				m_verticalTracers[1] = vTracer;
				break;
			case VerticalTracer.T_PLACEMENT.T_RIGHT:
				m_verticalTracers[2] = vTracer;
				break;
			}
		}
		m_verticalTracer = m_verticalTracers[1];

		// Each stationary entry copies one of the first three obstacle prefabs, since
		// Random.Range(0,3) returns 0..2, so obstaclePrefabs needs at least three entries.
		StayObstacle = new GameObject[StayCountObstacle];
		for(int i=0;i<StayObstacle.Length;i++){
			int a = UnityEngine.Random.Range(0,3);
			StayObstacle[i] = (GameObject)Instantiate(obstaclePrefabs[a]);
			StayObstacle[i].SetActive(false);
		}

		// Ten instances per moving prefab are stored at index i*10+j. With 4 prefabs there are 40
		// entries, and prefab 2 fills slots 20..29. Each copy takes its prefab's Obstacle.speed
		// into Speed.
		MoveCountObstacle=moveObstaclePrefabs.Length*10;

		MoveObstacle = new GameObject[MoveCountObstacle];
		for(int i=0;i<moveObstaclePrefabs.Length;i++){
			for(int j=0;j<10;j++){
			MoveObstacle[i*10+j] = (GameObject)Instantiate(moveObstaclePrefabs[i]);
			MoveObstacle[i*10+j].GetComponent<Obstacle>().Speed=moveObstaclePrefabs[i].GetComponent<Obstacle>().speed;
			MoveObstacle[i*10+j].SetActive(false);	
			}

		}


		

		for(int i=0;i<m_stars.Length;i++){
			m_stars[i] = (GameObject)Instantiate(starPrefab);
			m_stars[i].SetActive(false);	
		}
		
		
		for(int i=0;i<m_motorollers.Length;i++){
			m_motorollers[i] = (GameObject)Instantiate(motorollerPrefab);
			m_motorollers[i].SetActive(false);	
		}
		
		for(int i=0;i<m_rokets.Length;i++){
			m_rokets[i] = (GameObject)Instantiate(roketPrefab);
			m_rokets[i].SetActive(false);	
		}
		
		// While currentPathPoint is 0, this places the checkpoint at path point 40 in the center
		// lane, and its waypoint list covers path[0..39].
		CheckPointObstacle = (GameObject)Instantiate(CheckPointObstaclePrefabs[0]);
		SetObstacle(CheckPointObstacle,40,2);
		
		

			Dv[0,0] = Dv[0,1] = Dv[0,2] = Dv[1,0] = Dv[1,1] = Dv[1,2] = 0;
			Tv[0,0] = Tv[0,1] = Tv[0,2] = Tv[1,0] = Tv[1,1] = Tv[1,2] = EMPTY;
			Gv[0,0] = Gv[0,1] = Gv[0,2] = Gv[1,0] = Gv[1,1] = Gv[1,2] = null;
		
		
		LabelTotalPath = GameObject.Find("Label - Total Path").GetComponent<UILabel>();
		LabelStars = GameObject.Find("Label - Stars").GetComponent<UILabel>();
		LabelTime = GameObject.Find("Label - Time").GetComponent<UILabel>();
		
		guipanel.SetActive(true);
		gamepausepanel.SetActive(false);
		endgamepanel.SetActive(false);

		// 4 is the base running speed, the same value SetRunType and HeadOnCollisionCoroutine
		// restore.
		m_runPathController.speed = 4f;
		
		UISprite Elf_BG=GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - GUI/Progress Bar - Elf/Background").GetComponent<UISprite>();
		Elf_FG=GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - GUI/Progress Bar - Elf/Foreground").GetComponent<UISprite>();

		// ElfType 0, 1 or 2 picks the frame sprite. Any other value leaves both sprites unchanged.
		switch(Shop.ElfType){
		case 0:
			Elf_BG.spriteName="frames_4";
			Elf_FG.spriteName="Loadbar_circle";
			break;
		case 1:
			Elf_BG.spriteName="frames_8";
			Elf_FG.spriteName="Loadbar_circle";
			break;
		case 2:
			Elf_BG.spriteName="frames_12";
			Elf_FG.spriteName="Loadbar_circle";
			break;
		}
		
		// With no rockets bought, the Rocket Max bar is hidden. Otherwise the cast to float avoids
		// integer division, so 2 of 5 gives 0.4 instead of 0.
		if(Shop.RocketCount==0)GameObject.Find("Progress Bar - Rocket Max").SetActive(false);
		else{
		UISlider RocketBarMax=GameObject.Find("Progress Bar - Rocket Max").GetComponent<UISlider>();
		RocketBarMax.sliderValue=(float)Shop.RocketCount/Shop.MaxRocketCount;

		Debug.Log("RocketCount: "+Shop.RocketCount+" sliderValue: "+RocketBarMax.sliderValue);
		
		RocketBarMax_FG.fillDirection= UISprite.FillDirection.Radial360;
		RocketBar_BG.fillDirection= UISprite.FillDirection.Radial360;

		}
		
	}

	/// <summary>
	/// Runs on every enable, so starting or resuming the run always shows the in-game panel and
	/// hides the other panels.
	/// </summary>
	void OnEnable(){

				guipanel.SetActive(true);
		endgamepanel.SetActive(false);
	shoppanel.SetActive(false);
	gamepausepanel.SetActive(false);
	}
	
	/// <summary>
	/// Destroys every pooled instance and the checkpoint object on quit. These arrays exist only
	/// after Start has run.
	/// </summary>
	void OnApplicationQuit(){
		for(int i=0;i<StayObstacle.Length;i++){
			Destroy(StayObstacle[i]);
		}
		for(int i=0;i<MoveObstacle.Length;i++){
			Destroy(MoveObstacle[i]);
		}

		Destroy(CheckPointObstacle);

		for(int i=0;i<m_stars.Length;i++){
			Destroy(m_stars[i]);
		}
		for(int i=0;i<m_motorollers.Length;i++){
			Destroy(m_motorollers[i]);
		}
		for(int i=0;i<m_rokets.Length;i++){
			Destroy(m_rokets[i]);
		}
	}

	/// <summary>
	/// guipanel takes the old GamePause value before the flip, so it hides on pausing and shows on
	/// resuming. A timeScale of 0 freezes everything driven by deltaTime or WaitForSeconds. The
	/// pause labels are filled only when pausing.
	/// </summary>
	public void clickPause(){
		Debug.Log("Pause");
			guipanel.SetActive(GamePause);
			GamePause=!GamePause;
			Time.timeScale = ((GamePause)?0:1);
			gamepausepanel.SetActive(GamePause);
		if(GamePause){
			GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - Pause/Scores/UILabel - Score - Right").GetComponent<UILabel>().text=((int)currentPathPoint).ToString();
			GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - Pause/Scores/UILabel - Checkpoint - Right").GetComponent<UILabel>().text=NChPoint.ToString();
			GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - Pause/Scores/UILabel - Stars - Right").GetComponent<UILabel>().text=CountStars.ToString();
			GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - Pause/Scores/UILabel - Prizes - Right").GetComponent<UILabel>().text=CountPrizes.ToString();
		}
	}

	/// <summary>
	/// Switches from the end screen to the shop and shows the current gold and key counts there.
	/// </summary>
	public void FromEndToShop(){
		Debug.Log("FromEndToShop");
		guipanel.SetActive(false);
		shoppanel.SetActive(true);
		endgamepanel.SetActive(false);
		GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - Shop/Score - Label/UILabel - Shop Count Stars").GetComponent<UILabel>().text=Shop.gold.ToString();
				GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - Shop/Score - Label/UILabel - Shop Count Keys").GetComponent<UILabel>().text=Shop.KeysCount.ToString();
	}

	/// <summary>
	/// Moves the object to a path point and gives it waypoints from the player's floored position
	/// up to that point. For example, currentPathPoint 12.7 and PathPointNumber 40 give 28
	/// transforms, path[12]..path[39]. PathPointNumber must not be below floor(currentPathPoint),
	/// or the array size would be negative.
	/// </summary>
	public void SetObstacle(GameObject new_obs, int PathPointNumber, int trackIndex){
		PathPoint path_point = GeneratorLocation.Instance.path[PathPointNumber];
		new_obs.transform.position = path_point.transform.position;
		new_obs.transform.rotation = path_point.transform.rotation;
		new_obs.SetActive(true);

		Transform[] wayptIstems = new Transform[PathPointNumber-Mathf.FloorToInt(currentPathPoint)];
		for(int k=0;k<(PathPointNumber-Mathf.FloorToInt(currentPathPoint));k++)
			wayptIstems[k] = GeneratorLocation.Instance.path[Mathf.FloorToInt(currentPathPoint)+k].transform;
		new_obs.GetComponent<Obstacle>().Init(wayptIstems, GeneratorLocation.Instance.path[PathPointNumber]);
					
		// SendMessage calls a method named SetDistance on any component of the object.
		new_obs.SendMessage("SetDistance",PathPointNumber);

		// With the default PrizeDensity of 50, about half of the obstacles that have a prize pivot
		// get a prize.
		if(new_obs.GetComponent<Obstacle>().pivotForPrize != null && UnityEngine.Random.Range(0, 100) < PrizeDensity)
			PrizeManager.Instance.GeneratePrize(new_obs.GetComponent<Obstacle>());
	
		Transform collider = null;
		Vector3 colliderPosition = Vector3.zero;

			// trackIndex 1, 2 or 3 moves the first child left, to center or right by the
			// obstacle's own horizontalOffset. Any other value leaves it where it was.
			switch(trackIndex){
			case 1:
				collider = new_obs.transform.GetChild(0);
				colliderPosition = collider.localPosition;
				colliderPosition.x = -new_obs.GetComponent<Obstacle>().horizontalOffset;
				collider.localPosition = colliderPosition;
				break;
			case 2:
				collider = new_obs.transform.GetChild(0);
				colliderPosition = collider.localPosition;
				colliderPosition.x = 0;
				collider.localPosition = colliderPosition;
				break;
			case 3:
				collider = new_obs.transform.GetChild(0);
				colliderPosition = collider.localPosition;
				colliderPosition.x = new_obs.GetComponent<Obstacle>().horizontalOffset;
				collider.localPosition = colliderPosition;
				break;
			}

		new_obs.GetComponent<Obstacle>().trackIndex = trackIndex;
	}

	/// <summary>
	/// Lays stars along a parabola over path points PathPointCenter-radius ..
	/// PathPointCenter+radius, using inactive pool entries in order. It stops when it passes the
	/// last point or the pool runs out. The local currentPathPoint here hides the field of the same
	/// name.
	/// </summary>
	void SetAngleBonus(GameObject[] new_bonus,int PathPointCenter,int radius,int trackIndex, float height){
		
		// Recycles stars left more than 5 points behind the player first, so the pool has free
		// entries.
		checkObstacle(new_bonus);
		
		float offsetY = 0.2f;
		int width = radius*2+1;
		float breadth = - height/(radius*radius);
		int currentPathPoint = PathPointCenter-radius;
		
		for(int i=0;i<new_bonus.Length;i++){
		
			if(new_bonus[i].activeSelf==false && ((PathPointCenter + radius)>=currentPathPoint)){
			
			new_bonus[i].transform.position = GeneratorLocation.Instance.path[currentPathPoint].transform.position;
			new_bonus[i].transform.rotation = GeneratorLocation.Instance.path[currentPathPoint].transform.rotation;
			new_bonus[i].SetActive(true);
				
				Transform[] wayptIstems = new Transform[1];
				wayptIstems[0] = GeneratorLocation.Instance.path[currentPathPoint].transform;
				new_bonus[i].GetComponent<Obstacle>().Init(wayptIstems, GeneratorLocation.Instance.path[currentPathPoint]);
				
				new_bonus[i].SendMessage("SetDistance",currentPathPoint);
			
			
			float horizontalOffset = new_bonus[i].GetComponent<Obstacle>().horizontalOffset;
			Vector3 offset = Vector3.zero;
			
				// Codes 12 and 23 place the bonus halfway between lanes 1-2 or 2-3.
				switch(trackIndex){
				case 1:
					offset.x = -horizontalOffset;
					break;
				case 2:
					offset.x = 0;
					break;
				case 3:
					offset.x = horizontalOffset;
					break;
				case 12:
					offset.x = -horizontalOffset/2;
					break;
				case 23:
					offset.x = horizontalOffset/2;
					break;
				}
				
			// With radius 3 and height 0.6, breadth is -0.0667. That gives y = 0.8 at the center,
			// 0.733 at ±1, 0.533 at ±2 and 0.2 at ±3, so the arc ends at the 0.2 baseline.
			offset.y = offsetY + height + breadth*(currentPathPoint-PathPointCenter)*(currentPathPoint-PathPointCenter);
			new_bonus[i].GetComponent<Obstacle>().current_position = currentPathPoint;
			currentPathPoint++;
			new_bonus[i].SendMessage("SetOffset",offset);
			}
		}
	}

	/// <summary>
	/// Places one star every second path point from PathPointStart while it stays below
	/// PathPointEnd, using inactive pool entries. For example, ls to ls+12 fills ls, ls+2, ...,
	/// ls+10 (six stars), and ls to ls+1 fills one.
	/// </summary>
	public void SetBonus(GameObject[] new_bonus, int PathPointStart, int PathPointEnd, int trackIndex, float offsetY){

		
		checkObstacle(new_bonus);
		
		for(int i=0;i<new_bonus.Length;i++){
			
			if(new_bonus[i].activeSelf==false && PathPointEnd>PathPointStart){
				new_bonus[i].transform.position = GeneratorLocation.Instance.path[PathPointStart].transform.position;
				new_bonus[i].transform.rotation = GeneratorLocation.Instance.path[PathPointStart].transform.rotation;
				new_bonus[i].SetActiveRecursively(true);
				
				Transform[] wayptIstems = new Transform[1];
				wayptIstems[0] = GeneratorLocation.Instance.path[PathPointStart].transform;
				new_bonus[i].GetComponent<Obstacle>().Init(wayptIstems, GeneratorLocation.Instance.path[PathPointStart]);
				
				new_bonus[i].SendMessage("SetDistance",PathPointStart);
			
			
				float horizontalOffset = new_bonus[i].GetComponent<Obstacle>().horizontalOffset;
				Vector3 offset = Vector3.zero;
			
				switch(trackIndex){
				case 1:
					offset.x = -horizontalOffset;
					break;
				case 2:
					offset.x = 0;
					break;
				case 3:
					offset.x = horizontalOffset;
					break;
				case 12:
					offset.x = -horizontalOffset/2;
					break;
				case 23:
					offset.x = horizontalOffset/2;
					break;
				}
				
				offset.y = offsetY;
				new_bonus[i].SendMessage("SetOffset",offset);
				
			new_bonus[i].GetComponent<Obstacle>().current_position = PathPointStart;
			// Advances by two path points, which sets the spacing between stars.
			PathPointStart++;PathPointStart++;
			}
		}
		// Stores the last lane used.
		last_star_track = trackIndex;
	}

/// <summary>
/// Returns true when a vertical ray at the neighbour lane, one path segment ahead, hits a collider
/// whose name is in the blocking list. In elf mode it always returns false, so flight ignores side
/// blocks.
/// </summary>
public bool check_side_track(string trackD){
	if(m_runType!=RunType.RT_ELF){


// Requires currentPathPoint+1 to be a valid path index.
Transform cur_point = GeneratorLocation.Instance.path[(int)currentPathPoint].transform;
Transform next_point = GeneratorLocation.Instance.path[(int)currentPathPoint+1].transform;
// The step from this path point to the next, which moves the probe one segment ahead.
Vector3 track_change = next_point.position-cur_point.position;

if(trackD=="right"){
Vector3 start_pos = model.transform.position+new Vector3(0,0.2f,0);
Vector3 check_pos = transformHorizontal.localPosition;
check_pos.x=horizontalOffset;
Vector3 move_pos = transformHorizontal.TransformPoint(check_pos);

Debug.DrawRay(move_pos+track_change+Vector3.down*5, Vector3.up*10,Color.blue,10);
// The ray starts 5 units below and runs 10 units up, so it spans 5 below to 5 above the probe
// point.
RaycastHit[] hits = Physics.RaycastAll (move_pos+track_change+Vector3.down*5, Vector3.up*10,10);
foreach (RaycastHit hit in hits) {
	switch(hit.collider.name){
	case "Jeep":			return true;
	case "SedanGreen":		return true;
	case "SedanOrenge":		return true;
	case "SedanPurpl":		return true;
	case "SnowCarwithTrailer":	return true;
	case "B_snow_car":	return true;
	case "TruckGreen":		return true;
	case "TruckRed":		return true;
	case "TruckYellow":		return true;
	case "WoodTrack":	return true;
	case "Bus":	return true;
	case "Double_Bus":	return true;
	case "B_Pricep_01":	return true;
	case "left_col":	return true;
	case "right_col":	return true;
	case "stop_col":	return true;
	// Triggers, stars and the character's own pelvis bone do not block. Any other unlisted name is
	// logged and ignored.
	case "Trigger":	break;
	case "trigger":	break;
	case "Star":	break;
	case "Base HumanPelvis":	break;
	default:
		Debug.Log ("Right: "+hit.collider.name);
		break;
	}
}
			return false;
	}else if(trackD=="left"){

Vector3 check_pos = transformHorizontal.localPosition;
check_pos.x=-horizontalOffset;
Vector3 move_pos = transformHorizontal.TransformPoint(check_pos);

Debug.DrawRay(move_pos+track_change+Vector3.down*5, Vector3.up*10,Color.green,10);
RaycastHit[] hits = Physics.RaycastAll (move_pos+track_change+Vector3.down*5, Vector3.up*10,10);
foreach (RaycastHit hit in hits) {
	switch(hit.collider.name){
	case "Jeep":			return true;
	case "SedanGreen":		return true;
	case "SedanOrenge":		return true;
	case "SedanPurpl":		return true;
	case "SnowCarwithTrailer":	return true;
	case "B_snow_car":	return true;
	case "TruckGreen":		return true;
	case "TruckRed":		return true;
	case "TruckYellow":		return true;
	case "WoodTrack":	return true;
	case "Bus":	return true;
	case "Double_Bus":	return true;
	case "B_Pricep_01":	return true;
	case "left_col":	return true;
	case "right_col":	return true;
	case "stop_col":	return true;
	case "Trigger":	break;
	case "trigger":	break;
	case "Star":	break;
	case "Base HumanPelvis":	break;
	default:
		Debug.Log ("Left: "+hit.collider.name);
		break;
	}
}
		return false;
	} else return false;
	}
	return false;
	
}
	
	// Update is called once per frame
	void Update () {
	
		// The fill direction is set again on every frame.
		Elf_FG.fillDirection= UISprite.FillDirection.Radial360;
		RocketBarMax_FG.fillDirection= UISprite.FillDirection.Radial360;
		RocketBar_BG.fillDirection= UISprite.FillDirection.Radial360;
		// Drops the roof height as soon as the character trigger touches nothing.
		onRoof = (CharacterTrigger.countCollider == 0) ? 0 : onRoof;
		
		// The back-quote key toggles the tuning overlay drawn in OnGUI.
		if(Input.GetKeyDown(KeyCode.BackQuote))
			expertMode=!expertMode;
		
		// Widens the view at 18°/s and narrows it at 54°/s until the truncated difference is 0,
		// which means within 1 degree. Going from 58 to 85 takes about 1.5 s, and the way back
		// takes about 0.5 s.
		if((int)(distanceFoV-_MainCamera.fieldOfView)!=0)
			if(distanceFoV>_MainCamera.fieldOfView)
			_MainCamera.fieldOfView+=18*Time.deltaTime;
				else _MainCamera.fieldOfView-=54*Time.deltaTime;
		
		m_runPathController.UpdateRun();
		
		// At speed 4 this adds 8 path points per second, so about 0.133 per frame at 60 fps.
		currentPathPoint += m_runPathController.speed*Time.deltaTime*2;
		st_time_run+=Time.deltaTime;
		if(m_runType == RunType.RT_ELF) st_elf_fly_seconds+=Time.deltaTime;
		
		TimeToFinish -= Time.deltaTime;
		
		
		// While grounded, the character follows its lane tracer's height when the tracer reports a
		// rise. Otherwise a height above 0.01 starts a fall. GravityCoroutine clears
		// m_isContactGround at once, so it is not started again on the next frame.
		if(m_isContactGround)
		{

	
			{
				if(m_verticalTracer.IsRunUp)
				{
					Vector3 position = transformVertical.localPosition;
					position.y = m_verticalTracer.transform.localPosition.y;
					transformVertical.localPosition = position;
				}
				else if(transformVertical.localPosition.y > 0.01f)
					StartCoroutine("GravityCoroutine");
			}
		}			
			

			int k = 0;

			for(int i=0;i<3;i++){			//1 УРОВЕНЬ
				k = forwardTrackOrder ? i : 2 - i;
				
				{
						
						// Dv, Tv and Gv are 2x3 grids per lane k. Row 0 holds the pending obstacle
						// ahead, while row 1 holds the one already passed inside the visibility
						// horizon. Tv uses MOVE, STAY or EMPTY, and a lane spawns only when row 0
						// is empty (EMPTY with distance 0).
						if(Dv[0,k]==0 && Tv[0,k]==EMPTY){
						// The neighbour lanes: the center lane (k=1) checks lanes 2 and 0, and
						// each side lane checks the center twice. With Hv 60, He 100, S 10 and
						// empty neighbours, the gap is drawn from 10..40.
						int indA = ((k==1)?2:1);
						int indB = ((k==1)?0:1);
						float avg_h = Mathf.FloorToInt(UnityEngine.Random.Range(Mathf.Max(Dv[1,indA],Dv[1,indB])+S,He-Hv));
						if(UnityEngine.Random.Range(0,100)<ObsProportional)
						{
							// Snaps the spot to 6 mod 12 (for example 125→126 and 131→126), so
							// stationary obstacles sit midway between the 12-point star marks that
							// Update uses.
							int current_step = (int)(currentPathPoint+avg_h+Hv);
							current_step = current_step + (6 - current_step%12);
							
							// A spot past the end of the path leaves the lane EMPTY, so it is
							// tried again on the next frame.
							if(current_step<GeneratorLocation.Instance.path.Count){
							
							int dd = GetRandomObstacle(StayObstacle);
							Tv[0,k] = STAY;	
							

							Gv[0,k] = StayObstacle[dd];
							// Links this obstacle to the one already passed in the same lane, in
							// both directions.
							if(Gv[1,k] != null) {
								Gv[1,k].GetComponent<Obstacle>().nextObs = Gv[0,k].GetComponent<Obstacle>();
								Gv[0,k].GetComponent<Obstacle>().prevObs = Gv[1,k].GetComponent<Obstacle>();
							}
							
							SetObstacle(StayObstacle[dd],current_step,k+1);
							Dv[0,k] = current_step;
							}
						}else{
							int dd = GetRandomObstacle(MoveObstacle);
							// Moves a moving obstacle further ahead in proportion to its own speed
							// over the player's speed, which is clamped to 1..6. With gap 20, Hv
							// 60, player speed 4 and obstacle speed 2, ObjectPosition is
							// 20+80/4*2=60, so it spawns 120 points ahead.
							float ObjectPosition = avg_h + (avg_h+Hv) / Mathf.Clamp(GetComponent<RunPathController>().speed, 1, 6) * MoveObstacle[dd].GetComponent<RunPathController>().speed;
							if(currentPathPoint+ObjectPosition+Hv<GeneratorLocation.Instance.path.Count){
							
							Tv[0,k] = MOVE;	
							
							Gv[0,k] = MoveObstacle[dd];
							
							if(currentPathPoint+ObjectPosition+Hv<0){
								print("currentPathPoint: "+currentPathPoint+"ObjectPosition: "+ObjectPosition+"Hv: "+Hv);
							}
							SetObstacle(MoveObstacle[dd],(int)(currentPathPoint+ObjectPosition+Hv),k+1);
							Dv[0,k] = (int)(currentPathPoint+ObjectPosition+Hv);

							// If the obstacle tows wagons, 2..5 new instances follow it. Each is
							// placed delayWagon points behind the previous one, with speeds 2.0,
							// 2.5, 3.0 and so on. Gv and Dv end up tracking the last wagon in the
							// chain.
							float speedForTrailer = 1.5f;
							if(Gv[0,k].GetComponent<Obstacle>().delayWagon>0)
							{
								int amoung = UnityEngine.Random.Range(2, 6);
								print("Trailer: "+amoung);
								for(int i1=0; i1<amoung; i1++)
								{
									if(Dv[0,k]+Gv[0,k].GetComponent<Obstacle>().delayWagon<GeneratorLocation.Instance.path.Count)
									{
										speedForTrailer+=0.5f;
										Gv[0,k] = (GameObject)Instantiate(Gv[0,k].GetComponent<Obstacle>().Wagon);
										Gv[0,k].gameObject.GetComponent<Obstacle>().speed = speedForTrailer;
										Gv[0,k].gameObject.GetComponent<RunPathController>().speed = speedForTrailer;
										SetObstacle(Gv[0,k],(int)(Dv[0,k]+Gv[0,k].GetComponent<Obstacle>().delayWagon),k+1);
										Dv[0,k]+=Gv[0,k].GetComponent<Obstacle>().delayWagon;
									}
								}
							}
							}
						}
						}
					else if(Gv[0,k]==null){Dv[0,k]=0;Tv[0,k]=EMPTY;}
					else	{
						// Distance of the obstacle beyond the player's horizon. When it goes
						// negative, the entry moves to row 1 as a positive distance behind the
						// horizon. For example, current_pos 150, currentPathPoint 95 and Hv 60
						// give -5, so Dv[1,k] becomes 5 and row 0 is free.
						Dv[0,k] = (Gv[0,k].GetComponent<Obstacle>().current_pos-currentPathPoint-Hv);
						
						if(Dv[0,k] < 0 ){
							Dv[1,k]=-Dv[0,k];
							Dv[0,k] = 0;
							Tv[1,k] = Tv[0,k];
							Tv[0,k] = EMPTY;

							Gv[1,k] = Gv[0,k];
							Gv[0,k] = null;
						}else if(Gv[1,k]!=null){

							// Keeps the row-1 distance current, because the gap draw for the other
							// lanes reads it.
							Dv[1,k]=-(Gv[1,k].GetComponent<Obstacle>().current_pos-currentPathPoint-Hv);
						}
					}
				}
			}
			
			// A group is tried when int(currentPathPoint+Hv) is a multiple of 12, at most once per
			// mark. A frame that skips past the mark misses it.
			if((((int)(currentPathPoint+Hv))%12==0)&&currentPathPoint+Hv>last_star_pos+1&&UnityEngine.Random.Range(0,100)<StarsDensity){
					last_star_pos = (int)(currentPathPoint+Hv);
					int ls = (int)(currentPathPoint+Hv);
					// A negative result is a lane plan. A non-negative result is the position of a
					// stationary obstacle in the starting lane within the next 12 points.
					int status_stars_generation = checkStarCapacity(ls ,12, starTrackIndexBegin);


				// создание пролетающих в воздухе звездочек
					if(status_stars_generation<0){
						// -1 keeps one lane for all 12 points. -12 or -23 lays ls..ls+5 in the
						// current lane, one star at ls+6 between lanes, then ls+7..ls+11 in the
						// new lane: the center moves to lane 1 or 3, and a side lane moves back to
						// the center.
						if(status_stars_generation==-1)SetBonus(m_stars,ls,ls+12,starTrackIndexBegin, 0.2f);
							else {
								SetBonus(m_stars,ls,ls+6, starTrackIndexBegin, 0.2f);
								SetBonus(m_stars,ls+6,ls+7, -status_stars_generation, 0.2f);
								starTrackIndexBegin = (starTrackIndexBegin==2)? ((status_stars_generation==-12)?1:3) : 2;
								SetBonus(m_stars,ls+7,ls+12,starTrackIndexBegin, 0.2f);
							}
					}else{
						// The lane is blocked by an obstacle snapped to ls+6, so stars run up to
						// it, arc 0.6 high over ls+3..ls+9, and continue after it.
						SetBonus(m_stars,ls,ls+4, starTrackIndexBegin, 0.2f);
						SetAngleBonus(m_stars,ls+6,3,starTrackIndexBegin, 0.6f);
						SetBonus(m_stars,ls+8,ls+12, starTrackIndexBegin, 0.2f);
					}

				// создание моторол
					if(currentPathPoint-100 > (last_speed_pos)){
						last_speed_pos = ls;
						GameObject[] curgr = (UnityEngine.Random.Range(0,2)==0)?m_motorollers:m_rokets;
						SetBonus(curgr,ls,ls+1,starTrackIndexBegin,0);
					}
				}
				
				// Places the checkpoint object once the player is within 60 points of it.
				if(VisibleCheckPoint==false && currentPathPoint+60>PathToCheckPoint+LastStartPoint){
					SetObstacle(CheckPointObstacle,LastStartPoint+PathToCheckPoint,2);
					VisibleCheckPoint=true;
				}
	
			LabelTotalPath.text=((int)currentPathPoint).ToString();		
			
			LabelStars.text=CountStars.ToString();
			// Formats whole seconds as m:ss. For example, 65.4 gives "1:05" and 75 gives "1:15".
			LabelTime.text=Mathf.FloorToInt(TimeToFinish)/60+((Mathf.FloorToInt(TimeToFinish)%60>9)?":":":0")+Mathf.FloorToInt(TimeToFinish)%60;
			LabelTime.gradientBottom=(TimeToFinish > 10)?Color.yellow:Color.red;

			// In the last second, a player who owns keys is offered one only while behind the
			// stored best distance at the stored best checkpoint count. Accepting pauses the game
			// until KeySaveRecord or KeyResume. If the conditions fail, the check runs again next
			// frame.
			if(TimeToFinish<1 && Time.timeScale>0 && ShowKeyChoice==false && Shop.KeysCount>0) {
			ShowKeyChoice=((int)currentPathPoint < PlayerPrefs.GetInt("max_path", 0) && PlayerPrefs.GetInt("max_checkpoint", 0) == NChPoint)?true:false;
				if(ShowKeyChoice==true) {
				Time.timeScale=0;
				keypanel.SetActive(true);
				}	
			}
			// The round ends once the clock goes below zero while running. Setting timeScale to 0
			// at the end stops this block from running again.
			if(TimeToFinish<0 && Time.timeScale>0){
				Debug.Log("end game");
		Singleton<AdController>.Instance.ShowAdFullScreenWithDelay(1);
				endgamepanel.SetActive(true);
				
				Shop.gold+=CountStars;
				
				// Stores a new best distance. AddScore is sent only with a new best and only when
				// statistics are off.
				if(currentPathPoint>MaxTotalPath){
					PlayerPrefs.SetInt("MaxTotalPath", (int)currentPathPoint);
					MaxTotalPath = (int)currentPathPoint;

		if(SendStatistics==false){
				StartCoroutine("AddScore", "guid_author="+PlayerPrefs.GetString("desher_guid", "ANONIMOUS")+"&guid_record="+System.Guid.NewGuid()+"&score="+(int)currentPathPoint+"&cur_ver="+cur_ver);
				}
				}
				
		// When statistics are on, every finished round sends the full counters with a fresh record
		// GUID.
		if(SendStatistics==true){
				StartCoroutine("AddStat", "guid_author="+PlayerPrefs.GetString("desher_guid", "ANONIMOUS")+"&guid_record="+System.Guid.NewGuid()+"&score="+(int)currentPathPoint+
						"&cur_ver="+cur_ver+"&stars="+CountStars.ToString()+"&path="+(int)currentPathPoint+
						"&prizes="+CountPrizes.ToString()+"&rockets="+st_rockets.ToString()+"&motos="+st_motos.ToString()+
						"&elf_fly_times="+st_elf_fly_times.ToString()+"&elf_fly_seconds="+(int)st_elf_fly_seconds+"&rockets_fly="+st_rockets_fly+
						"&time_run="+st_time_run+"&side_col="+st_side_col+"&head_col="+st_head_col+"&jumps_count="+st_jumps_count+
						"&jumps_over_car="+st_jumps_over_car+"&slide_count="+st_slide_count+"&slide_good="+st_slide_good);
				}
				
				GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - EndGame/Scores/UILabel - Score - Right").GetComponent<UILabel>().text=((int)currentPathPoint).ToString();
				GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - EndGame/Scores/UILabel - Checkpoint - Right").GetComponent<UILabel>().text=NChPoint.ToString();
				GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - EndGame/Scores/UILabel - Stars - Right").GetComponent<UILabel>().text=CountStars.ToString();
				GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - EndGame/Scores/UILabel - Prizes - Right").GetComponent<UILabel>().text=CountPrizes.ToString();
				GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - EndGame/Score - Label/UILabel - Shop Count Stars").GetComponent<UILabel>().text=Shop.gold.ToString();
				GameObject.Find("UI Root (2D)/Camera/Anchor/Panel - EndGame/Score - Label/UILabel - Shop Count Keys").GetComponent<UILabel>().text=Shop.KeysCount.ToString();
				
				// Stores gold under the "stars" key, then raises the stored best path and
				// checkpoint if this round beat them.
				PlayerPrefs.SetInt("stars",Shop.gold);
				if(PlayerPrefs.GetInt("max_path", 0) < (int)currentPathPoint) PlayerPrefs.SetInt("max_path",(int)currentPathPoint);
				if(PlayerPrefs.GetInt("max_checkpoint", 0) < NChPoint) PlayerPrefs.SetInt("max_checkpoint",NChPoint);
				
				guipanel.SetActive(false);
				Time.timeScale=0;
			}
			
			// Drains the elf bar at 1/elf_fly_seconds per second for the chosen elf type. A value
			// of 8 empties it in 8 s.
			if(m_runType == RunType.RT_ELF){
			UISlider ElfBar=GameObject.Find("Progress Bar - Elf").GetComponent<UISlider>();


				Elf_FG.fillDirection= UISprite.FillDirection.Radial360;
			switch(Shop.ElfType){
			case 0:
				tempSliderValue-=Time.deltaTime/Shop.elf_fly_seconds[0];
				ElfBar.sliderValue=tempSliderValue;
					break;
			case 1:
				tempSliderValue-=Time.deltaTime/Shop.elf_fly_seconds[1];
				ElfBar.sliderValue=tempSliderValue;
					break;
			case 2:
				tempSliderValue-=Time.deltaTime/Shop.elf_fly_seconds[2];
				ElfBar.sliderValue=tempSliderValue;
					break;
				
			}

			Elf_FG.fillDirection= UISprite.FillDirection.Radial360;

			}
	}

	/// <summary>
	/// Scans active stationary obstacles in [begin_check, begin_check+range_check). One in
	/// track_index returns its position at once. Otherwise the occupied lanes decide the plans: -1
	/// stays in the lane, -12 straddles lanes 1-2, and -23 straddles lanes 2-3. A same-lane
	/// obstacle returns early, so for track_index 1..3 -1 is always a candidate and the list is
	/// never empty.
	/// </summary>
	int checkStarCapacity(int begin_check,int range_check,int track_index){
		bool fR=false,fC=false,fL=false;

		for(int i=0;i<StayObstacle.Length;i++){
		if(StayObstacle[i].activeSelf && StayObstacle[i].GetComponent<Obstacle>().current_position>=begin_check &&
				StayObstacle[i].GetComponent<Obstacle>().current_position<begin_check+range_check){
				if(track_index==StayObstacle[i].GetComponent<Obstacle>().trackIndex){
					return (int)StayObstacle[i].GetComponent<Obstacle>().current_position;
					
				}else {
					switch(StayObstacle[i].GetComponent<Obstacle>().trackIndex){
					case 1:	fL = true;
						break;
					case 2:	fC = true;
						break;
					case 3:	fR = true;
						break;
					}
				}
			}
		}

		
	List<int> trackForStar = new List<int>();

		if((track_index == 1 && !fL) || (track_index == 2 && !fC) || (track_index == 3 && !fR)) trackForStar.Add(-1);
		if((track_index == 1 || track_index == 2) && !(fL || fC)) trackForStar.Add(-12);
		if((track_index == 3 || track_index == 2) && !(fR || fC)) trackForStar.Add(-23);
		
		
		return trackForStar[UnityEngine.Random.Range(0, trackForStar.Count)];
	}

	/// <summary>
	/// Spends one key and adds a quarter of the remaining distance to the next checkpoint, plus 1,
	/// as seconds. For example, checkpoint at 168 and player at 150 give floor(4.5)+1 = 5 s.
	/// </summary>
	public void KeySaveRecord(){
	Time.timeScale=1;
	Shop.KeysCount-=1;
	TimeToFinish += Mathf.FloorToInt((LastStartPoint+PathToCheckPoint - (int)currentPathPoint)/4f)+1;
	PlayerPrefs.SetInt("KeysCount",Shop.KeysCount);
	keypanel.SetActive(false);
	}

	/// <summary>
	/// Resumes without spending a key. ShowKeyChoice stays true, so the offer is not shown again
	/// this round.
	/// </summary>
	public void KeyResume(){
	keypanel.SetActive(false);
	Time.timeScale=1;	
	}

	/// <summary>
	/// Resets the level generator and path, deactivates every pool entry and restores the counters
	/// Start sets, but with a 15-second clock. currentPathPoint is zeroed before the checkpoint is
	/// placed, so its waypoints again cover path[0..39].
	/// </summary>
	public void ReplayGame(){
		Debug.Log("Replay");

		GameObject GenLoc=GameObject.Find("LocationGenerator");
		GenLoc.GetComponent<GeneratorLocation>().Replay();
		Singleton<CharController>.Instance.InitPath();
		
		m_transform = start_transform;

		
		for(int i=0;i<StayObstacle.Length;i++){
			StayObstacle[i].SetActive(false);
		}
		
		for(int i=0;i<MoveObstacle.Length;i++){
			MoveObstacle[i].SetActive(false);
		}

		for(int i=0;i<m_stars.Length;i++){
			m_stars[i].SetActive(false);
		}
		
		for(int i=0;i<m_motorollers.Length;i++){
			m_motorollers[i].SetActive(false);
		}
		
		for(int i=0;i<m_rokets.Length;i++){
			m_rokets[i].SetActive(false);
		}
		
		
		currentPathPoint = 0;
		last_star_pos = 0;
		last_star_track = 2;
		last_speed_pos = 0;
		
		CollisionCount = 0;
		st_jumps_over_car = 0;
		SideCollision = false;
		ShowKeyChoice = false;
		st_rockets = st_motos = st_elf_fly_times = st_rockets_fly = st_side_col = st_head_col = st_jumps_count = st_slide_count = st_slide_good = 0;
		st_elf_fly_seconds = st_time_run = 0;
		CountPrizes = 0;
		CountStars = 0;
		TimeOnRound = 15f;
		TimeToFinish = 15f;
		VisibleCheckPoint = false;
		NChPoint = 0;
		LastStartPoint = 0;
		PathToCheckPoint = 40;
		BonusSecond = 15;
		
				
				m_runPathController.speed = 4f;
		
		SetObstacle(CheckPointObstacle,40,2);
		
		Dv[0,0] = Dv[0,1] = Dv[0,2] = Dv[1,0] = Dv[1,1] = Dv[1,2] = 0;
		Tv[0,0] = Tv[0,1] = Tv[0,2] = Tv[1,0] = Tv[1,1] = Tv[1,2] = EMPTY;
		Gv[0,0] = Gv[0,1] = Gv[0,2] = Gv[1,0] = Gv[1,1] = Gv[1,2] = null;

		guipanel.SetActive(true);
		shoppanel.SetActive(false);
		endgamepanel.SetActive(false);
		Time.timeScale=1;
		

		
	}

	/// <summary>
	/// True from SlideDown until SlideUp clears it, 0.4 s later or at once on a jump.
	/// </summary>
	public bool IsSlideDown {
		get { return m_isSlideDown; } 
	}

	public bool IsContactGround {
		get { return m_isContactGround; } 
	}

public bool IsGravity {
		get { return !m_isContactGround; } 
	}

	/// <summary>
	/// The round counts as over whenever the end panel is active.
	/// </summary>
	public bool IsEndGame {
		get { return endgamepanel.activeSelf; } 
	}

	public bool IsGamePaused {
		get { return GamePause; } 
	}

/// <summary>
/// Starts elf flight only when the elf bar is exactly full and the player is grounded.
/// JumpCoroutine then hovers at the top of the jump until the timer set in SetRunType reverts to
/// normal running, and Update drains the bar from 1.
/// </summary>
public void PushElf(){
			
UISlider ElfBar=GameObject.Find("Progress Bar - Elf").GetComponent<UISlider>();

			
			if(ElfBar.sliderValue == 1f && m_isContactGround) {
				SetRunType(Character.RunType.RT_ELF);

				m_isContactGround = false;
				StartCoroutine("JumpCoroutine");

tempSliderValue=1f;
				
				}


			Elf_FG.fillDirection= UISprite.FillDirection.Radial360;
}

/// <summary>
/// Reads the "Sound state" preference, where the default 1 means on, and mutes the music when it is
/// off. It is public so it can be called again after the preference changes.
/// </summary>
public void SoundOnOff(){

		snd = (PlayerPrefs.GetInt("Sound state", 1) == 1)?true:false;

		music.mute = !snd;

	}

 
/// <summary>
/// Uses one rocket when any are left and shows the rest as a fraction of MaxRocketCount. For
/// example, 3 left of 5 becomes 2/5 = 0.4.
/// </summary>
public void PushRocket(){
			
UISlider RocketBarMax=GameObject.Find("Progress Bar - Rocket").GetComponent<UISlider>();
			
				
			
if(CurrentRocketCount>0){
				
				
				SetRunType(Character.RunType.RT_ROKET);
				
				CurrentRocketCount-=1;
				RocketBarMax.sliderValue=(float)CurrentRocketCount/Shop.MaxRocketCount;

				}

			RocketBarMax_FG.fillDirection= UISprite.FillDirection.Radial360;		
}

private void checkDeleteWagon(GameObject obs){

}

/// <summary>
/// Returns entries to their pool by deactivating those 5 or more points behind the player.
/// </summary>
void checkObstacle(GameObject[] obs){

		for(int i=0;i<obs.Length;i++){
			if(obs[i].activeSelf && obs[i].GetComponent<Obstacle>().current_pos<=currentPathPoint-5){
				obs[i].SetActive(false);
			}
		}
	}
						
/// <summary>
/// Scans forward in a circle from a random slot and returns the first inactive one, stopping at the
/// slot just before the start. With 10 entries and start 7, it checks 7,8,9,0..5 and otherwise
/// returns 6.
/// </summary>
int GetRandomObstacle(GameObject[] obs){
	int dd=UnityEngine.Random.Range(0, obs.Length);
	for(int ii=(dd+obs.Length-1)%obs.Length; obs[dd].activeSelf && (ii != dd); dd++, dd%=obs.Length);
	return dd;
}

/// <summary>
/// Draws the tuning overlay. Each slider's range depends on the others, and the clamps keep S &lt;=
/// Hv &lt;= He after an edit.
/// </summary>
void OnGUI()
	{
		if (expertMode)
		{
			GUI.skin = DesherSkin;
			He = GUI.HorizontalSlider(new Rect(220, 75, Screen.width / 2 - 250, 20), He, Hv, 100f);
			Hv = GUI.HorizontalSlider(new Rect(220, 45, Screen.width / 2 - 250, 20), Hv, S, He);
			Hv = Mathf.Clamp(Hv, S, He);
			S = GUI.HorizontalSlider(new Rect(220, 105, Screen.width / 2 - 250, 20), S, 0f, Hv);
			S = Mathf.Clamp(S, 0f, Hv);
			ObsProportional = (int)GUI.HorizontalSlider(new Rect(220, 135, Screen.width / 2 - 250, 20), ObsProportional, 0f, 100f);
			PrizeDensity = (int)GUI.HorizontalSlider(new Rect(Screen.width / 2 + 220, 15, Screen.width / 2 - 250, 20), PrizeDensity, 0f, 100f);
			StarsDensity = (int)GUI.HorizontalSlider(new Rect(Screen.width / 2 + 220, 45, Screen.width / 2 - 250, 20), StarsDensity, 0f, 100f);
			
			GUI.Label(new Rect(10, 10, 200, 20), "Пройденный путь: " + (int)currentPathPoint);
			GUI.Label(new Rect(10, 40, 200, 20), "Горизонт видимости: " + (int)Hv);
			GUI.Label(new Rect(10, 70, 200, 20), "Горизонт событий: " + (int)He);
			GUI.Label(new Rect(10, 100, 200, 20), "S: " + (int)S);
			GUI.Label(new Rect(10, 130, 200, 20), "Подвиж/Неподвиж: " + ObsProportional);
			GUI.Label(new Rect(10, 160, 200, 20), "Собранные призы: " + CountPrizes);
			GUI.Label(new Rect(10, 190, 200, 20), "Собранные звёздочки: " + CountStars);
			

			GUI.Label(new Rect(Screen.width / 2 + 10, 10, 200, 20), "Плотность призов: " + PrizeDensity);
			GUI.Label(new Rect(Screen.width / 2 + 10, 40, 200, 20), "Плотность звёздочек: " + StarsDensity);
			GUI.Label(new Rect(Screen.width / 2 + 10, 70, 200, 20), "Осталось времени: " + (int)TimeToFinish);
			GUI.Label(new Rect(Screen.width / 2 + 10, 100, 200, 20), "Кол-во столкновений: " + CollisionCount);
			GUI.Label(new Rect(Screen.width / 2 + 10, 130, 200, 20), "Кол-во прыжков: " + st_jumps_over_car);
		}
	}

	/// <summary>
	/// Plays the looping animation for the current mode. RunWhenAnimationStop calls it when a
	/// one-shot animation ends.
	/// </summary>
	public void Run()
	{
		switch (m_runType)
		{
		case RunType.RT_NORMAL:
			model.animation.Play(animationRun.name);
			break;
		case RunType.RT_MOTOROLLER:
			model.animation.Play(animationMotorollerRun.name);
			break;
		case RunType.RT_ROKET:
			model.animation.Play((randomanimation==0)?animationRoketRun1.name:animationRoketRun2.name);
			break;
		case RunType.RT_ELF:
			model.animation.Play(animationElfFly.name);
			break;
		}
	}

	/// <summary>
	/// On a real change, it hides the previous mode's model and applies the new mode's speed,
	/// camera target and animation. It restarts the revert timer: 7 s for normal,
	/// 5+ScooterSpeedBonus for the scooter, 6 for the rocket, and 4/8/12 for elf types 0/1/2. The
	/// normal timer's own revert changes nothing while the mode is still normal.
	/// </summary>
	public void SetRunType(RunType runType)
	{
		if (m_runType != runType)
		{
			switch (m_runType)
			{
			case RunType.RT_NORMAL:
				break;
			case RunType.RT_MOTOROLLER:
				motoroller.SetActive(false);
				break;
			case RunType.RT_ROKET:
				roket.SetActive(false);
				break;
				case RunType.RT_ELF:
				elf.SetActive(false);
				break;
			}

			switch (runType)
			{
			case RunType.RT_NORMAL:
				m_runPathController.speed = 4f;
				model.animation.Play(animationRun.name);

				distanceFoV=58;
				// Stopping by name cancels the pending revert, so a new pickup starts its full
				// duration from now.
				StopCoroutine("ReturnRunTypeCoroutine");
				StartCoroutine("ReturnRunTypeCoroutine", 7f);
				break;
			case RunType.RT_MOTOROLLER:
				st_motos+=1;
				motoroller.SetActive(true);
				model.animation.Play(animationMotorollerRun.name);
				m_runPathController.speed = 6f;

				distanceFoV=85;
				StopCoroutine("ReturnRunTypeCoroutine");
				StartCoroutine("ReturnRunTypeCoroutine", 5.0f+Shop.ScooterSpeedBonus);
				break;
			case RunType.RT_ROKET:
				st_rockets_fly+=1;
				m_runPathController.speed = 6f;
				roket.SetActive(true);
				model.animation.Play((randomanimation==0)?animationRoketRun1.name:animationRoketRun2.name);
				distanceFoV=85;
				StopCoroutine("ReturnRunTypeCoroutine");
				StartCoroutine("ReturnRunTypeCoroutine", 6f);
				break;
				
			case RunType.RT_ELF:
				st_elf_fly_times+=1;
				m_runPathController.speed = 6f;
				elf.SetActive(true);
				model.animation.Play(animationElfFly.name);
				distanceFoV=85;
				StopCoroutine("ReturnRunTypeCoroutine");
				StartCoroutine("ReturnRunTypeCoroutine", (Shop.ElfType==0)?4f:(Shop.ElfType==1)?8f:12f);
				break;
			}
		}

		m_runType = runType;
	}

	/// <summary>
	/// Started by name, so SetRunType can cancel it with StopCoroutine.
	/// </summary>
	private IEnumerator ReturnRunTypeCoroutine(float TimeBonus)
	{
		yield return new WaitForSeconds(TimeBonus);
		SetRunType(RunType.RT_NORMAL);
		yield break;
	}
	
	/// <summary>
	/// Ignores input while a left bump animation plays. A blocked left lane counts a side collision
	/// and plays a bump. Otherwise the player moves only from x &gt;= -0.1 with no iTween running:
	/// with horizontalOffset 1, that is middle (0→-1) or right (1→0), never further left.
	/// </summary>
	public void JumpLeft()
	{
		if(!(model.animation.IsPlaying(animationLeftSideCollision.name)|model.animation.IsPlaying(animationMotoLeftSideCollision.name)
			|model.animation.IsPlaying(animationRocket_01_LeftSideCollision.name)|model.animation.IsPlaying(animationRocket_02_LeftSideCollision.name))){
				if(check_side_track("left")==true){
			Debug.Log ("Лево руля");
					st_side_col+=1;
					model.animation.Play((m_runType == RunType.RT_NORMAL)
						?animationLeftSideCollision.name:(m_runType == RunType.RT_MOTOROLLER)
						?animationMotoLeftSideCollision.name:(randomanimation==0)
						?animationRocket_01_LeftSideCollision.name:animationRocket_02_LeftSideCollision.name);
				}else if(transformHorizontal.localPosition.x >= -0.1f && iTween.Count(transformHorizontal.gameObject) == 0)
				{
					TrackType lastTrack = m_trackType;
					switch(m_trackType)
					{
					case TrackType.TT_MIDDLE:
						m_trackType = TrackType.TT_LEFT;
						break;
					case TrackType.TT_RIGHT:
						m_trackType = TrackType.TT_MIDDLE;
						break;
					}

					if(lastTrack != m_trackType)
						OnChangeTrack();

					Vector3 position = transformHorizontal.localPosition;
					position.x -= horizontalOffset;
					m_argMoveHorizontal["position"] = position;
					iTween.MoveTo(transformHorizontal.gameObject, m_argMoveHorizontal);

					
					model.animation.Play(animationSlideLeft.name);

					switch (m_runType)
					{
					case RunType.RT_NORMAL:
						model.animation.Play(animationSlideLeft.name);
						break;
					case RunType.RT_MOTOROLLER:
						model.animation.Play(animationMotorollerSlideLeft.name);
						break;
					case RunType.RT_ROKET:
						model.animation.Play((randomanimation==0)?animationRoketSlideLeft1.name:animationRoketSlideLeft2.name);
						break;
					case RunType.RT_ELF:
						model.animation.Play(animationElfFly.name);
						break;
					}

					// Returns to the run loop once the slide animation ends.
					StartCoroutine("RunWhenAnimationStop");
				}
		}
	}

public void ShowAddTime(int addTime){
	StartCoroutine("_ShowAddTime", addTime);
}
	public UILabel AddTimeLabel;
	public TweenColor AddTimeTween;

/// <summary>
/// Shows "+N", plays the tween forward for 0.5 s and back for 0.5 s, then clears the label.
/// WaitForSeconds uses scaled time, so this waits while the game is paused.
/// </summary>
public IEnumerator _ShowAddTime(int delay){
AddTimeLabel.text="+"+delay;
AddTimeTween.Play(true);
	yield return new WaitForSeconds(0.5f);
AddTimeTween.Play(false);
	yield return new WaitForSeconds(0.5f);
AddTimeLabel.text=string.Empty;
}


	/// <summary>
	/// Mirrors JumpLeft: the player moves right only from x &lt;= 0.1, that is left (-1→0) or
	/// middle (0→1).
	/// </summary>
	public void JumpRight()
	{
		if(!(model.animation.IsPlaying(animationRightSideCollision.name)|model.animation.IsPlaying(animationMotoRightSideCollision.name)
			|model.animation.IsPlaying(animationRocket_01_RightSideCollision.name)|model.animation.IsPlaying(animationRocket_02_RightSideCollision.name))){
				if(check_side_track("right")==true){
					st_side_col+=1;
							Debug.Log ("Право руля");
							model.animation.Play((m_runType == RunType.RT_NORMAL)
								?animationRightSideCollision.name:(m_runType == RunType.RT_MOTOROLLER)
								?animationMotoRightSideCollision.name:(randomanimation==0)
								?animationRocket_01_RightSideCollision.name:animationRocket_02_RightSideCollision.name);
				}else
					if(transformHorizontal.localPosition.x <= 0.1f && iTween.Count(transformHorizontal.gameObject) == 0)
					{
						TrackType lastTrack = m_trackType;
						switch(m_trackType)
						{
						case TrackType.TT_MIDDLE:
							m_trackType = TrackType.TT_RIGHT;
							break;
						case TrackType.TT_LEFT:
							m_trackType = TrackType.TT_MIDDLE;
							break;
						}

						if(lastTrack != m_trackType)
							OnChangeTrack();

						Vector3 position = transformHorizontal.localPosition;
						position.x += horizontalOffset;
						m_argMoveHorizontal["position"] = position;
						iTween.MoveTo(transformHorizontal.gameObject, m_argMoveHorizontal);

						switch (m_runType)
						{
						case RunType.RT_NORMAL:
							model.animation.Play(animationSlideRight.name);
							break;
						case RunType.RT_MOTOROLLER:
							model.animation.Play(animationMotorollerSlideRight.name);
							break;
						case RunType.RT_ROKET:
							model.animation.Play((randomanimation==0)?animationRoketSlideRight1.name:animationRoketSlideRight2.name);
							break;
						case RunType.RT_ELF:
							model.animation.Play(animationElfFly.name);
							break;
						}

						StartCoroutine("RunWhenAnimationStop");
					}
				}
	}

/// <summary>
/// The lane, 1..3, where the next star group starts. The lane-switching star plan in Update changes
/// it.
/// </summary>
int starTrackIndexBegin=2;
	/// <summary>
	/// Advances to the next checkpoint stretch and resets the clock. With 7.6 s left,
	/// SaveSecondsRlt 0.5 and SaveSecondsAbs 5, bonusTime is 4. BonusSecond is raised first, so the
	/// first checkpoint gives 4+16 = 20 s.
	/// </summary>
	public void UpgradeCheckpoint()
	{

		NChPoint++;
		LastStartPoint+=PathToCheckPoint;
		PathToCheckPoint+=16;
		BonusSecond++;
		LastObsProp=10;
		VisibleCheckPoint = false;
		
		int bonusTime = Mathf.Clamp(Mathf.RoundToInt(TimeToFinish * Shop.SaveSecondsRlt), 0, Shop.SaveSecondsAbs);
		if(bonusTime > 0)
			ShowAddTime(bonusTime);

		TimeToFinish = (SaveSecondsMode?bonusTime:0)+BonusSecond;

		// Achievements are reported at exactly 10, 50 and 100 checkpoints.
		if(NChPoint == 10)
			shop.AchLoad("desher_cr10", 100);
		if(NChPoint == 50)
			shop.AchLoad("desher_cr50", 100);
		if(NChPoint == 100)
			shop.AchLoad("desher_cr100", 100);
	}

	/// <summary>
	/// Hides the hit object at once and shows the explosion effect for 2 s.
	/// </summary>
	private IEnumerator ExplosesCoroutine(GameObject other)
	{
	effect_exploses.SetActive(true);
	other.SetActive(false);
	yield return new WaitForSeconds(2f);
	effect_exploses.SetActive(false);
	}

	/// <summary>
	/// Stops the player, plays the sound and spawns a stun effect at effect_stun1's pose. After 2 s
	/// it restores speed 4 and, unless in elf mode, runs and jumps; the jump happens only if the
	/// player is grounded.
	/// </summary>
	private IEnumerator HeadOnCollisionCoroutine(GameObject ob)
	{
	LocalAudio.audio.PlayOneShot(rocketexpl);
	GetComponent<RunPathController>().speed = 0;
	Instantiate(effect_stun2,effect_stun1.transform.position,effect_stun1.transform.rotation);

		yield return new WaitForSeconds(2f);
		GetComponent<RunPathController>().speed = 4;
			if(m_runType != RunType.RT_ELF)
			{
				model.animation.Play(animationRun.name);
				JumpUp();
			}
		yield break;
	}

	/// <summary>
	/// SetRunType sets speed 4 before the coroutine sets it to 0, so the stop wins. In rocket mode
	/// the obstacle is exploded first.
	/// </summary>
	public void HeadOnCollision(GameObject ob)
	{
	
			if(m_runType == RunType.RT_ROKET)
		StartCoroutine("ExplosesCoroutine",ob);
		
			SetRunType(RunType.RT_NORMAL);
			model.animation.Play(animationHeadOnCollision.name);

StartCoroutine("HeadOnCollisionCoroutine",ob);
		
	
		CollisionCount++;
	st_head_col+=1;
	}

	/// <summary>
	/// Acts only when grounded. The jump animation is Jump1 with chance 1/3, otherwise Jump2 or
	/// Jump3 at half each, so each has 1/3. The ground flag is cleared before the coroutine starts,
	/// so repeated taps do not stack jumps.
	/// </summary>
	public void JumpUp()
	{
		if(m_isContactGround)
		{
			st_jumps_count+=1;
	LocalAudio.audio.PlayOneShot(usualjump);
			
			

			switch (m_runType)
			{
			case RunType.RT_NORMAL:
				model.animation.CrossFade((UnityEngine.Random.Range(0, 3) == 0) ? animationJump1.name : (UnityEngine.Random.Range(0, 2) == 0) ? animationJump2.name : animationJump3.name, 0.25f);
				break;
			case RunType.RT_MOTOROLLER:
				model.animation.CrossFade(animationMotorollerJump.name, 0.25f);
				break;
			case RunType.RT_ROKET:
				break;
			case RunType.RT_ELF:
				model.animation.Play(animationElfFly.name);
				break;
			}

			if(m_isSlideDown)
				StartCoroutine("SlideUp", 0f);
			
			m_isContactGround = false;
			StartCoroutine("JumpCoroutine");
		}
	}
	
	/// <summary>
	/// Like JumpUp, but it is not counted, and LongJumpCoroutine keeps the height while the elf
	/// flight animation plays.
	/// </summary>
	public void LongJumpUp()
	{
		if(m_isContactGround)
		{
LocalAudio.audio.PlayOneShot(usualjump);
			switch (m_runType)
			{
			case RunType.RT_NORMAL:
				model.animation.CrossFade((UnityEngine.Random.Range(0, 3) == 0) ? animationJump1.name : (UnityEngine.Random.Range(0, 2) == 0) ? animationJump2.name : animationJump3.name, 0.25f);
				break;
			case RunType.RT_MOTOROLLER:
				model.animation.CrossFade(animationMotorollerJump.name, 0.25f);
				break;
			case RunType.RT_ROKET:
				break;
			case RunType.RT_ELF:
				model.animation.Play(animationElfFly.name);
				break;
			}

			if(m_isSlideDown)
				StartCoroutine("SlideUp", 0f);
			
			m_isContactGround = false;
			StartCoroutine("LongJumpCoroutine");
		}
	}

	/// <summary>
	/// Starts the upward speed at jumpMaxSpeed and lowers it by jumpAcceleration per second until
	/// it is at most 0.01, then hands over to GravityCoroutine. With speed 4 and acceleration 8,
	/// the rise takes about 0.5 s and reaches about 1 unit (v²/2a). A timeScale of 0 makes
	/// deltaTime 0 and freezes the arc.
	/// </summary>
	IEnumerator JumpCoroutine ()
	{
		bool isEndTranslate = false;
		float speed = jumpMaxSpeed;
		float marginFactor = .01f;

		for(;;)
		{
			yield return new WaitForEndOfFrame();

			Vector3 position = transformVertical.localPosition;
			position.y += speed*Time.deltaTime;

			if(speed > 0f+marginFactor)
				speed -= jumpAcceleration*Time.deltaTime;
			else
			{
				// In elf mode the speed is zeroed and the loop keeps running, so the character
				// hovers until the mode changes and the next frame starts the fall.
				speed = (m_runType!=RunType.RT_ELF)?speed:0;
				isEndTranslate = true;
			}

			transformVertical.localPosition = position;

			if(isEndTranslate)
			if(m_runType!=RunType.RT_ELF)
			{
				StartCoroutine("GravityCoroutine");
				
				break;
			}
		}
	}

	IEnumerator LongJumpCoroutine ()
	{
		bool isEndTranslate = false;
		float speed = jumpMaxSpeed;
		float marginFactor = .01f;
		
		for(;;)
		{
			yield return new WaitForEndOfFrame();
			
			Vector3 position = transformVertical.localPosition;
			position.y += speed*Time.deltaTime;
			
			if(speed > 0f+marginFactor)
				speed -= jumpAcceleration*Time.deltaTime;
			else
			{
				isEndTranslate = true;
			}
			
			transformVertical.localPosition = position;
			
			if(isEndTranslate)
				if(!model.animation.IsPlaying(animationElfFly.name))
				{
					StartCoroutine("GravityCoroutine");
					
					break;
				}
		}
	}

	/// <summary>
	/// Falls with a speed that grows from 0 by jumpAcceleration per second up to jumpMaxSpeed,
	/// until it reaches the tracer height plus onRoof. It then restores the run animation and marks
	/// the character grounded. In elf mode fGravity is 0, so the height is held.
	/// </summary>
	IEnumerator GravityCoroutine()
	{
		m_isContactGround = false;
		bool isEndTranslate = false;
		float marginFactor = .01f;

		switch (m_runType)
		{
		case RunType.RT_NORMAL:
			// Switches to a jump pose only if the run loop was playing, which happens when the
			// character steps off a rise.
			if (model. animation.IsPlaying(animationRun.name))
				model.animation.CrossFade((UnityEngine.Random.Range(0, 3) == 0) ? animationJump1.name : (UnityEngine.Random.Range(0, 2) == 0) ? animationJump2.name : animationJump3.name, 0.15f);
			break;
		case RunType.RT_MOTOROLLER:
			if (model. animation.IsPlaying(animationMotorollerRun.name))
				model.animation.CrossFade(animationMotorollerJump.name, 0.15f);
			break;
		case RunType.RT_ROKET:
			break;
		case RunType.RT_ELF:
			break;
		}
		
		float minHeight = m_verticalTracer.transform.localPosition.y;

		float speed = 0f;

		for(;;)
		{
			yield return new WaitForEndOfFrame();
			// Read every frame, so the landing height follows lane changes and roofs during the
			// fall.
			minHeight = m_verticalTracer.transform.localPosition.y+onRoof;
			Vector3 position = transformVertical.localPosition;
				float h=position.y;
float fGravity = (m_runType!=RunType.RT_ELF)?1:0;
			position.y =h- fGravity*( speed * Time.deltaTime);
			
			if(speed < jumpMaxSpeed-marginFactor)
			{
				speed += jumpAcceleration * Time.deltaTime;
			}
			
			if(position.y <= minHeight)
			{
				position.y = minHeight;
				isEndTranslate = true;
			}
			transformVertical.localPosition = position;
			
			if(isEndTranslate)
			{
				break;
			}
		}

// A head-on collision animation is left to play instead of being replaced by the run loop.
if(!model.animation.IsPlaying(animationHeadOnCollision.name))
{
		switch (m_runType)
		{
		case RunType.RT_NORMAL:
			model.animation.CrossFade(animationRun.name, 0.25f);
			break;
		case RunType.RT_MOTOROLLER:
			model.animation.CrossFade(animationMotorollerRun.name, 0.25f);
			break;
		case RunType.RT_ROKET:
			model.animation.Play((randomanimation==0)?animationRoketRun1.name:animationRoketRun2.name);
			break;
		case RunType.RT_ELF:
			model.animation.Play(animationElfFly.name);
			m_isContactGround = true;
			break;
		}
}

		
		m_isContactGround = true;
		// Every landing resets jumpMaxSpeed to 4, so later jumps start at 4 whatever value the
		// inspector set.
		jumpMaxSpeed = 4;
	}

	/// <summary>
	/// Acts only while grounded and not already sliding. The slide flag lasts 0.4 s, and slides are
	/// counted only in normal and scooter modes.
	/// </summary>
	public void SlideDown()
	{
		if(m_isContactGround && !m_isSlideDown)
		{
			m_isSlideDown = true;
			StartCoroutine("SlideUp", 0.4f);

			switch (m_runType)
			{
			case RunType.RT_NORMAL:
				model.animation.Play(animationSlideDown.name);st_slide_count+=1;
				break;
			case RunType.RT_MOTOROLLER:
				model.animation.CrossFade(animationMotorollerSlideDown.name, 0.25f);st_slide_count+=1;
				break;
			case RunType.RT_ROKET:
				break;
			case RunType.RT_ELF:
				model.animation.Play(animationElfFly.name);
				break;
			}
			StartCoroutine("RunWhenAnimationStop");
		}
	}
	
	/// <summary>
	/// JumpUp calls this with 0 to end a slide at once. A pending 0.4 s call then finds the flag
	/// already cleared.
	/// </summary>
	public IEnumerator SlideUp(float delay)
	{
		yield return new WaitForSeconds(delay);

		if(m_isSlideDown)
		{
			m_isSlideDown = false;
		}
		yield break;
	}

	/// <summary>
	/// Checks after each physics step and plays the mode's run loop once no animation is playing.
	/// </summary>
	public IEnumerator RunWhenAnimationStop()
	{
		for(;;)
		{
			yield return new WaitForFixedUpdate();
			
			if(!model.animation.isPlaying)
			{
				Run();
				break;
			}
		}
		
		yield break;
	}

	/// <summary>
	/// Switches the ground tracer to the new lane, then notifies subscribers.
	/// </summary>
	private void OnChangeTrack()
	{
		switch(m_trackType)
		{
		case TrackType.TT_LEFT:
			m_verticalTracer = m_verticalTracers[0];
			break;
		case TrackType.TT_MIDDLE:
			m_verticalTracer = m_verticalTracers[1];
			break;
		case TrackType.TT_RIGHT:
			m_verticalTracer = m_verticalTracers[2];
			break;
		}

		
		if(OnChangeTrackEvent != null)
			OnChangeTrackEvent(m_trackType);
	}

	/// <summary>
	/// Casts a ray sideways from just above the lane position and 0.4 ahead, up to 100 units,
	/// against maskCheckObstacleOnTrack. It returns whether anything was hit.
	/// </summary>
	public bool IsPickedObstacleOnTrack(bool isLeft)
	{
		Vector3 start = transformHorizontal.position;
		start.y += 0.1f;
		start += transform.forward*.4f;

		Vector3 directionTraceOB = transform.right;
		if(isLeft) directionTraceOB *= -1;
		
		RaycastHit info;
		if (Physics.Raycast(start, directionTraceOB, out info, 100f, maskCheckObstacleOnTrack))
		{
			return true;
		}
		return false;
	}

	private void LateUpdate()
	{

	}


	/// <summary>
	/// Sent as cur_ver in both request queries.
	/// </summary>
	public int cur_ver;
	/// <summary>
	/// Per-round statistics: Start and ReplayGame reset them, and AddStat sends them at the end of
	/// the round.
	/// </summary>
	public static int st_rockets = 0;
	public static int st_motos = 0;
	public static int st_elf_fly_times = 0;
	public static float st_elf_fly_seconds = 0;
	public static int st_rockets_fly = 0;
	
	public static float st_time_run = 0;
	public static int st_side_col = 0;
	public static int st_head_col = 0;
	public static int st_jumps_count = 0;
	public static int st_jumps_over_car = 0;
	
	/// <summary>
	/// Counts head-on collisions and is shown in the tuning overlay.
	/// </summary>
	public static int CollisionCount = 0;
	public static bool SideCollision = false;
	
	public static int st_slide_count = 0;
	public static int st_slide_good = 0;



		/// <summary>
		/// Once the key offer is shown it stays true, so it is not shown again until Start or
		/// ReplayGame resets it.
		/// </summary>
		bool ShowKeyChoice=false;
   
}
