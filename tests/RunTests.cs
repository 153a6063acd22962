// The run scene's jobs, played through the scene the player builds.
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests
{
	/// <summary>
	/// Every property below is re-evaluated on each access, so they always read the runner of the
	/// scene that Play loaded most recently.
	/// </summary>
	static Character C => Play.Runner;
	static Animation Anim => C.model.animation;
	/// <summary>
	/// X is the runner's sideways offset, which the lane tests expect at -1, 0 or 1. Y is its
	/// height above the run line, which is 0 on the ground.
	/// </summary>
	static float X => C.transformHorizontal.localPosition.x;
	static float Y => C.transformVertical.localPosition.y;
	/// <summary>
	/// The cast truncates the fractional path position, so placements count whole points from the
	/// one the runner is on, e.g. 12.7 gives 12.
	/// </summary>
	static int Point => (int)C.currentPathPoint;

	/// <summary>A copy of a prefab placed by the game's own SetObstacle on a path point ahead.</summary>
	static Obstacle Place(GameObject prefab, int ahead, int track)
	{
		// Only the new copy is handed to SetObstacle, never the prefab itself; the cast is needed
		// because Instantiate returns Object.
		GameObject go = (GameObject)Object.Instantiate(prefab);
		// The target is an absolute path point: on point 12 with ahead 16 the obstacle goes to
		// point 28.
		C.SetObstacle(go, Point + ahead, track);
		// GetComponent returns null when the prefab has no Obstacle.
		return go.GetComponent<Obstacle>();
	}

	/// <summary>A copy of a pickup prefab placed by the game's own SetBonus on a path point ahead.</summary>
	static GameObject Bonus(GameObject prefab, int ahead, int track)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		// The copy starts inactive; placing and showing it is left to SetBonus.
		go.SetActive(false);
		// A one-element group spanning one point, from Point + ahead to the next point, on the
		// given track.
		C.SetBonus(new[] { go }, Point + ahead, Point + ahead + 1, track, 0.2f);
		return go;
	}

	[Fact]
	public void TheDistanceGrowsAndLocationsComeAndGo()
	{
		Play.Run();
		GeneratorLocation generator = GeneratorLocation.Instance;
		Location first = generator.firstLocation;
		// Three locations are active right after the start.
		Assert.Equal(3, generator.activeLocation.Count);
		Engine.Frame(30);
		// The label is parsed as an integer. It must already be above zero after 30 frames and
		// must grow over the next 30.
		int before = int.Parse(Play.Label("Label - Total Path"));
		Engine.Frame(30);
		Assert.True(int.Parse(Play.Label("Label - Total Path")) > before && before > 0);
		// Until polls for up to 400 frames. The first location must be switched off and also leave
		// activeLocation once the runner has passed it.
		Assert.True(Play.Until(() => !first.gameObject.activeSelf, 400));
		Assert.DoesNotContain(first, generator.activeLocation);
		// The path list must hold more points than three locations' worth, so points are appended
		// as new locations come in.
		Assert.True(generator.path.Count > 3 * RunScene.PointsPerLocation);
		Assert.True(C.transform.position.z > first.target.position.z);
	}

	[Fact]
	public void SpaceOrADoubleTapStartsAndPageKeysChangeTheSpeed()
	{
		// Loading without Run leaves the runner on point 0 until some input starts it.
		Play.Load("run");
		Engine.Frame(10);
		Assert.Equal(0, Point);
		Play.Do("tap 2");
		Engine.Frame(10);
		Assert.True(Point > 0);
		RunPathController path = C.GetComponent<RunPathController>();
		float speed = path.speed;
		// Four PageUp presses add 0.2, so each step is 0.05, and two PageDown presses take back
		// 0.1. The comparison uses 3 decimals because float sums drift.
		Play.Do("key PageUp 4");
		Assert.Equal(speed + 0.2f, path.speed, 3);
		Play.Do("key PageDown 2");
		Assert.Equal(speed + 0.1f, path.speed, 3);
	}

	[Fact]
	public void LeftRightAndSwipesChangeLaneUnlessAVehicleBlocks()
	{
		Play.Run();
		Play.Do("key LeftArrow");
		Engine.Frame(10);
		// Each lane change gets 10 frames to settle: offset -1, back to 0 after a rightward swipe,
		// then 1.
		Assert.Equal(-1f, X, 3);
		Play.Do("swipe 100 100 300 120");
		Engine.Frame(10);
		Assert.Equal(0f, X, 3);
		Play.Do("key RightArrow");
		Engine.Frame(10);
		Assert.Equal(1f, X, 3);
		// A vehicle two points ahead in track 2, which FirstStars also treats as the middle lane,
		// stands where a left move from offset 1 would go.
		Place(C.moveObstaclePrefabs[0], 2, 2);
		Play.Do("key LeftArrow");
		// The side-collision animation is checked before any frame passes, so the blocked move is
		// decided inside the key press.
		Assert.True(Anim.IsPlaying(C.animationLeftSideCollision.name));
		Engine.Frame(10);
		Assert.Equal(1f, X, 3);
	}

	[Fact]
	public void UpJumpsAndLandsDownSlidesThenTheRunGoesOn()
	{
		Play.Run();
		Play.Do("key UpArrow");
		Engine.Frame(8);
		// Eight frames after the jump the runner must be above 0.5 and off the ground. It must
		// then land within 60 frames at exactly height 0.
		Assert.True(Y > 0.5f && !C.IsContactGround);
		Assert.True(Play.Until(() => C.IsContactGround, 60));
		Assert.Equal(0f, Y, 3);
		Engine.Frame(10);
		Assert.True(Anim.IsPlaying(C.animationRun.name));
		Play.Do("key DownArrow");
		// The slide state and its animation are both checked on the same call, with no frame in
		// between.
		Assert.True(C.IsSlideDown && Anim.IsPlaying(C.animationSlideDown.name));
		Assert.True(Play.Until(() => Anim.IsPlaying(C.animationRun.name), 30));
		Assert.False(C.IsSlideDown);
		// A downward swipe (screen y from 300 to 100) slides and an upward one jumps, each with
		// only 10 pixels of sideways drift.
		Play.Do("swipe 100 300 110 100");
		Assert.True(C.IsSlideDown);
		Engine.Frame(20);
		Play.Do("swipe 100 100 110 300");
		Assert.False(C.IsContactGround);
	}

	[Fact]
	public void InputSystemSlidesOncePerTouchAndTapsOnlyWithoutASlide()
	{
		Play.Load("run");
		Engine.Frame();
		// The list records events in the order they fire.
		System.Collections.Generic.List<string> seen = new System.Collections.Generic.List<string>();
		InputSystem.Instance.eventOnSlideBegin += (begin, current) => seen.Add("slide " + begin + " " + current);
		InputSystem.Instance.eventOnTap += count => seen.Add("tap " + count);
		Play.Do("swipe 100 100 300 120");
		Play.Do("tap 2");
		Play.Do("swipe 100 100 105 102");
		// A 200 by 20 pixel swipe gives one slide and no tap, and the double tap reports count 2.
		// A 5 by 2 pixel swipe counts as a tap of 1, not a slide. Positions print as Vector3 text
		// with two decimals.
		Assert.Equal(new[] { "slide (100.00, 100.00, 0.00) (300.00, 120.00, 0.00)", "tap 2", "tap 1" }, seen);
	}

	[Fact]
	public void BoardsAndVehiclesSpawnAheadPerLaneAndHideFiveBehind()
	{
		Play.Run(4);
		Engine.Frame(120);
		Obstacle[] active = Object.FindObjectsOfType(typeof(Obstacle)) as Obstacle[];
		// First throws if no moving obstacle lies more than 40 points ahead, so spawning that far
		// ahead is part of what is checked.
		Obstacle vehicle = active.First(o => o.moveType == Obstacle.MoveType.MT_MOVE && o.current_pos > Point + 40);
		Assert.Contains(active, o => o.name.StartsWith("Board"));
		// Moving obstacles must appear on each of tracks 1, 2 and 3.
		Assert.Equal(new[] { 1, 2, 3 }, active.Where(o => o.moveType == Obstacle.MoveType.MT_MOVE).Select(o => o.trackIndex).Distinct().OrderBy(t => t));
		Assert.True(Play.Until(() => !vehicle.gameObject.activeSelf, 600));
		// The bound is currentPathPoint - 4: with the runner at 100.3 the hidden vehicle must sit
		// at 96.3 or earlier.
		Assert.True(vehicle.current_pos <= C.currentPathPoint - 5 + 1);
	}

	[Fact]
	public void AVehicleTakenAgainFromThePoolIsPlacedAndRunsAtItsOwnSpeed()
	{
		Play.Run(98);
		// Nine hundred frames of reuse must log no exception.
		Assert.DoesNotContain("Exception", Play.Output(() => Engine.Frame(900)));
		// Play.Field reads the non-public MoveObstacle array by name. Every vehicle currently back
		// in it must have a path speed equal to its Obstacle speed.
		Assert.All(Play.Field<GameObject[]>(C, "MoveObstacle").Where(v => !v.activeSelf),
			v => Assert.Equal(v.GetComponent<Obstacle>().speed, v.GetComponent<RunPathController>().speed));
	}

	[Fact]
	public void ABoardHoldsItsLaneUntilPassedAndLinksToTheBoardBefore()
	{
		Play.Load("run", 4);
		Engine.Frame();
		// The field is set by reflection before the start. If it is renamed, GetField returns null
		// and SetValue throws NullReferenceException.
		typeof(Character).GetField("ObsProportional", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(C, 100);
		Play.Do("key Space");
		Engine.Frame(150);
		Obstacle[] boards = (Object.FindObjectsOfType(typeof(Obstacle)) as Obstacle[]).Where(o => o.name.StartsWith("Board")).ToArray();
		// No two boards share a track and position: the number of distinct pairs equals the number
		// of boards.
		Assert.Equal(boards.Length, boards.Select(b => (b.trackIndex, b.current_position)).Distinct().Count());
		// At least one board links through prevObs to an earlier board on its own track.
		Assert.Contains(boards, b => b.prevObs != null && b.prevObs.trackIndex == b.trackIndex && b.prevObs.current_position < b.current_position);
	}

	/// <summary>The stars of the first star row, with every row generated (density 100).</summary>
	static Obstacle[] FirstStars(int seed, bool boardInTheMiddleLane)
	{
		Play.Load("run", seed);
		Engine.Frame();
		// The star density is forced to 100 by reflection before the start, so that every row is
		// generated.
		typeof(Character).GetField("StarsDensity", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(C, 100);
		// An optional board from the StayObstacle array is placed on point 66 in track 2. One
		// frame passes after it, before the start.
		if (boardInTheMiddleLane) C.SetObstacle(Play.Field<GameObject[]>(C, "StayObstacle")[0], 66, 2);
		Engine.Frame();
		Play.Do("key Space");
		// OrderBy is stable, so two stars on the same position keep the order that
		// FindObjectsOfType gave them.
		return (Object.FindObjectsOfType(typeof(Obstacle)) as Obstacle[]).Where(o => o.name.StartsWith("Star")).OrderBy(o => o.current_position).ToArray();
	}

	/// <summary>
	/// A star's first child carries its sideways (x) and height (y) shift off the path point.
	/// </summary>
	static Vector3 Offset(Obstacle star) => star.transform.GetChild(0).localPosition;

	[Fact]
	public void StarsRunStraightHopALaneOrArcOverABoard()
	{
		Obstacle[] straight = FirstStars(8, false);
		// With seed 8, the row is six stars two points apart, from 60 to 70, with no sideways
		// shift.
		Assert.Equal(new float[] { 60, 62, 64, 66, 68, 70 }, straight.Select(o => o.current_position));
		Assert.All(straight, o => Assert.Equal(0f, Offset(o).x));
		Obstacle[] hop = FirstStars(1, false);
		Assert.Equal(new float[] { 60, 62, 64, 66, 67, 69, 71 }, hop.Select(o => o.current_position));
		// With seed 1, the star at 66 sits halfway (-0.5) into the next lane. Later stars are at
		// -1 with odd spacing, so the hop shifts the row by one point.
		Assert.Equal(new[] { 0f, 0f, 0f, -0.5f, -1f, -1f, -1f }, hop.Select(o => Offset(o).x));
		Obstacle[] arc = FirstStars(8, true);
		Assert.Equal(new float[] { 60, 62, 63, 64, 65, 66, 67, 68, 68, 69, 70 }, arc.Select(o => o.current_position));
		// With the board on 66, spacing drops to one point. arc[5] is the star on 66, the board's
		// point, at height 0.8; arc[2] on 63 is at 0.2.
		Assert.Equal(0.8f, Offset(arc[5]).y, 3);
		Assert.Equal(0.2f, Offset(arc[2]).y, 3);
	}

	[Fact]
	public void PrizesScootersAndRocketsArePlacedAndStarsSpin()
	{
		Play.Run(1);
		Assert.True(Play.Until(() => Object.FindObjectOfType<Prize>() != null, 100));
		Transform star = Object.FindObjectOfType<Prize>().transform.GetChild(0);
		Quaternion before = star.rotation;
		Engine.Frame();
		// The first Prize's star child must have turned between two frames.
		Assert.NotEqual(before.eulerAngles, star.rotation.eulerAngles);
		// Engine.Scene is searched by name. A Podarok(Clone) must be active under a parent named
		// PrizePivot within 300 frames.
		Assert.True(Play.Until(() => Engine.Scene.Any(g => g.name == "Podarok(Clone)" && g.activeInHierarchy && g.transform.parent.name == "PrizePivot"), 300));
		Assert.True(Play.Until(() => Engine.Scene.Any(g => (g.name == "Motoroller(Clone)" || g.name == "Roket(Clone)") && g.activeSelf), 1200));
	}

	[Fact]
	public void StarPrizeScooterAndRocketPickups()
	{
		Play.Run(2);
		// The star goes into track 2 with no steering afterwards, so the runner must be in that
		// track to collect it.
		GameObject star = Bonus(C.starPrefab, 6, 2);
		Assert.True(Play.Until(() => Character.CountStars == 1, 60));
		// Once collected, the star's visible child is hidden.
		Assert.False(star.transform.GetChild(0).gameObject.activeSelf);
		float time = Character.TimeToFinish;
		// The prize is placed 1.5 ahead of the runner and 0.5 above it, rather than through
		// SetBonus.
		Object.Instantiate(PrizeManager.Instance.prizes[0], C.transform.position + new Vector3(0, 0.5f, 1.5f), Quaternion.identity);
		Assert.True(Play.Until(() => Character.CountPrizes == 1, 30));
		// Collecting one prize must add more than 4 seconds.
		Assert.True(Character.TimeToFinish > time + 4);
		Bonus(C.motorollerPrefab, 6, 2);
		Assert.True(Play.Until(() => C.m_runType == Character.RunType.RT_MOTOROLLER, 30));
		Assert.True(C.motoroller.activeSelf);
		Bonus(C.roketPrefab, 8, 2);
		Assert.True(Play.Until(() => C.m_runType == Character.RunType.RT_ROKET, 30));
		// A rocket picked while on the scooter replaces it: the rocket is shown and the scooter
		// hidden.
		Assert.True(C.roket.activeSelf && !C.motoroller.activeSelf);
	}

	[Fact]
	public void WithRocketsBoughtAPickedRocketIsStoredUntilPushRocket()
	{
		// The setup action runs before the run starts. With this preference set, a picked rocket
		// is stored instead of changing the run type.
		Play.Run(2, () => PlayerPrefs.SetInt("1", 1));
		Bonus(C.roketPrefab, 6, 2);
		Assert.True(Play.Until(() => Character.CurrentRocketCount == 1, 30));
		Assert.Equal(Character.RunType.RT_NORMAL, C.m_runType);
		// One stored rocket shows as 0.25 on the rocket bar in the print dump.
		Assert.Contains("Progress Bar - Rocket = 0.25", Play.Do("print"));
		// Pushing the stored rocket switches to RT_ROKET at once and uses up the stored rocket.
		Play.Do("press Desher PushRocket");
		Assert.Equal(Character.RunType.RT_ROKET, C.m_runType);
		Assert.Equal(0, Character.CurrentRocketCount);
	}

	[Fact]
	public void AVehicleHeadOnStunsTheRunnerForTwoSecondsAndIsKnockedBack()
	{
		Play.Run(2);
		Obstacle jeep = Place(C.moveObstaclePrefabs[0], 16, 2);
		RunPathController runner = C.GetComponent<RunPathController>();
		Assert.True(Play.Until(() => Anim.IsPlaying(C.animationHeadOnCollision.name), 60));
		// The runner is stopped dead in the same frame that the head-on animation starts.
		Assert.Equal(0f, runner.speed);
		Engine.Frame(4);
		// Four frames after the hit, the jeep's speed has turned negative.
		Assert.True(jeep.Speed < 0);
		Engine.Frame(57);
		// Sixty-one frames after the hit the runner is back at speed 4, and ten frames later the
		// jeep is back at 2.
		Assert.Equal(4f, runner.speed);
		Engine.Frame(10);
		Assert.Equal(2f, jeep.Speed);
	}

	[Fact]
	public void ABoardIsSlidUnderOrHit()
	{
		Play.Run(2);
		GameObject[] boards = Play.Field<GameObject[]>(C, "StayObstacle");
		GameObject down = boards.First(b => b.name.StartsWith("BoardDown"));
		// The pooled BoardDown object itself goes to point +8, in the runner's track.
		C.SetObstacle(down, Point + 8, 2);
		Assert.True(Play.Until(() => down.transform.position.z - C.transform.position.z < 1f, 60));
		// The slide is pressed once the board is less than one unit ahead. It must count as a good
		// slide and cause no head-on collision.
		Play.Do("key DownArrow");
		Engine.Frame(15);
		Assert.Equal(1, Character.st_slide_good);
		Assert.False(Anim.IsPlaying(C.animationHeadOnCollision.name));
		GameObject up = boards.First(b => b.name.StartsWith("BoardUp"));
		C.SetObstacle(up, Point + 8, 2);
		// A BoardUp in the same place cannot be slid under and causes a head-on collision.
		Assert.True(Play.Until(() => Anim.IsPlaying(C.animationHeadOnCollision.name), 60));
	}

	[Fact]
	public void ASideCollisionWhileChangingLane()
	{
		Play.Run(2);
		// The jeep goes into track 1, the lane that the later left move enters.
		Obstacle jeep = Place(C.moveObstaclePrefabs[0], 8, 1);
		// The move starts when the jeep is less than 2.15 units ahead, so the two meet while the
		// runner is changing lane.
		Assert.True(Play.Until(() => jeep.transform.position.z - C.transform.position.z < 2.15f, 60));
		Play.Do("key LeftArrow");
		Assert.True(Play.Until(() => Character.SideCollision, 10));
	}

	[Fact]
	public void TrafficStopsBehindABoardAndTheBoardFalls()
	{
		Play.Run(2);
		// Setting TimeToFinish high keeps the run going for the whole test, since EndTheRun shows
		// that a low value ends it.
		Character.TimeToFinish = 60;
		GameObject board = Play.Field<GameObject[]>(C, "StayObstacle").First(b => b.name.StartsWith("BoardUp"));
		C.SetObstacle(board, Point + 30, 1);
		// The jeep is 10 points beyond the board, in the same track, so it reaches the board on
		// its way towards the runner.
		Obstacle jeep = Place(C.moveObstaclePrefabs[0], 40, 1);
		Assert.True(Play.Until(() => jeep.Speed == 0, 120));
		Assert.True(board.GetComponent<Obstacle>().fall.IsPlaying("Fall"));
		// Forty-six frames after the fall begins the board is hidden and the jeep is moving again
		// at 2.
		Engine.Frame(46);
		Assert.False(board.activeSelf);
		Assert.Equal(2f, jeep.Speed);
	}

	[Fact]
	public void TheRunnerRunsUpOntoATruckRoof()
	{
		Play.Run(2);
		Character.TimeToFinish = 60;
		Obstacle truck = Place(C.moveObstaclePrefabs[1], 16, 2);
		runup roof = truck.GetComponentInChildren<runup>();
		// The tracer is found by its scene name.
		VerticalTracer tracer = Play.Find("VerticalTracer 1").GetComponent<VerticalTracer>();
		Assert.True(Play.Until(() => tracer.IsRunUp, 60));
		Assert.True(Play.Until(() => roof.detect_clsn, 10));
		Assert.True(Character.onRoof > 0);
		Assert.True(Play.Until(() => Y > 0.4f, 10));
		Assert.False(Anim.IsPlaying(C.animationHeadOnCollision.name));
		// After the roof the runner returns to height exactly 0, with the run-up flag cleared,
		// within 120 frames.
		Assert.True(Play.Until(() => !tracer.IsRunUp && Y == 0, 120));
	}

	[Fact]
	public void ScooterAndRocketRunTheirSecondsThenRunningIsNormal()
	{
		Play.Run(2);
		// The Character component is disabled for this test, and the run types must still expire
		// on their own.
		C.enabled = false;
		RunPathController runner = C.GetComponent<RunPathController>();
		C.SetRunType(Character.RunType.RT_MOTOROLLER);
		// The scooter sets speed 6. It is still on after 148 frames and gone by 152, when speed is
		// back to 4.
		Assert.Equal(6f, runner.speed);
		Engine.Frame(148);
		Assert.Equal(Character.RunType.RT_MOTOROLLER, C.m_runType);
		Engine.Frame(4);
		Assert.Equal(Character.RunType.RT_NORMAL, C.m_runType);
		Assert.Equal(4f, runner.speed);
		C.SetRunType(Character.RunType.RT_ROKET);
		Engine.Frame(178);
		// The rocket is still on after 178 frames and over by 182.
		Assert.Equal(Character.RunType.RT_ROKET, C.m_runType);
		Engine.Frame(4);
		Assert.Equal(Character.RunType.RT_NORMAL, C.m_runType);
	}

	[Fact]
	public void JumpsOverCarsChargeTheElfThatFliesItsSeconds()
	{
		Play.Run(2);
		Character.TimeToFinish = 60;
		Obstacle jeep = Place(C.moveObstaclePrefabs[0], 20, 2);
		// The jump starts when the jeep is less than 3.6 units ahead. Forty frames later it must
		// count as one jump over a car, with no collision.
		Assert.True(Play.Until(() => jeep.transform.position.z - C.transform.position.z < 3.6f, 90));
		Play.Do("key UpArrow");
		Engine.Frame(40);
		Assert.Equal(1, Character.st_jumps_over_car);
		Assert.False(Anim.IsPlaying(C.animationHeadOnCollision.name));
		UISlider elfBar = Play.Find("Progress Bar - Elf").GetComponent<UISlider>();
		// One jump over a car fills the elf bar to 0.25.
		Assert.Equal(0.25f, elfBar.sliderValue);
		Play.Until(() => C.IsContactGround, 60);
		Play.Do("press Desher PushElf");
		// At 0.25 PushElf does nothing; with the bar set to 1 it starts RT_ELF.
		Assert.Equal(Character.RunType.RT_NORMAL, C.m_runType);
		elfBar.sliderValue = 1;
		Play.Do("press Desher PushElf");
		Assert.Equal(Character.RunType.RT_ELF, C.m_runType);
		Engine.Frame(60);
		// Sixty frames into the flight the bar reads 0.5, and 62 frames later the run is back to
		// normal.
		Assert.Equal(0.5f, elfBar.sliderValue, 2);
		Engine.Frame(62);
		Assert.Equal(Character.RunType.RT_NORMAL, C.m_runType);
	}

	[Fact]
	public void ALongJumpOutsideNormalRunning()
	{
		Play.Run(2);
		Character.TimeToFinish = 60;
		C.SetRunType(Character.RunType.RT_MOTOROLLER);
		// The first active long-jump collider in the scene is used.
		Transform longJump = Engine.Scene.First(g => g.name == "long_jump_col" && g.activeInHierarchy).transform;
		Assert.True(Play.Until(() => C.transform.position.z > longJump.position.z - 0.5f, 200));
		// On the scooter, passing that collider lifts the runner above 0.3 within 10 frames.
		Assert.True(Play.Until(() => Y > 0.3f, 10));
	}

	[Fact]
	public void TheCheckpointIsReachedInTimeAndAddsTime()
	{
		Play.Run(2, () => PlayerPrefs.SetInt("6", 3));
		Engine.Frame();
		// With this preference the clock starts at 0:04.
		Assert.Equal("0:04", Play.Label("Label - Time"));
		// Twenty PageUp steps of 0.05 add 1.0 to the speed, so the checkpoint is reached before
		// the clock runs out.
		Play.Do("key PageUp 20");
		Assert.True(Play.Until(() => Character.TimeToFinish > 10, 150));
		// Reaching the checkpoint brings TimeToFinish to 17 (checked to one decimal) and shows +1.
		// The label clears 31 frames later.
		Assert.Equal(17f, Character.TimeToFinish, 1);
		Assert.Equal("+1", Play.Label("Label - Add Time"));
		Assert.True(Play.Find("Fireworks L").activeInHierarchy);
		Engine.Frame(31);
		Assert.Equal("", Play.Label("Label - Add Time"));
	}

	[Fact]
	public void AKeyIsOfferedBelowTheBestPathAndBuysTime()
	{
		// A key in stock and a best path of 1000 make the key panel appear during this shorter
		// run.
		Play.Run(2, () => { PlayerPrefs.SetInt("KeysCount", 1); PlayerPrefs.SetInt("max_path", 1000); });
		Assert.True(Play.Until(() => Play.Find("Panel - Key").activeSelf, 150));
		// The panel pauses the game with timeScale 0 until a key is spent.
		Assert.Equal(0f, Time.timeScale);
		float time = Character.TimeToFinish;
		Play.Do("press Desher KeySaveRecord");
		Assert.Equal(0, Shop.KeysCount);
		// Spending the key uses it up, adds more than a second, resumes time and hides the panel.
		Assert.True(Character.TimeToFinish > time + 1);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Play.Find("Panel - Key").activeSelf);
	}

	static void EndTheRun()
	{
		// Half a second left must end the run within 30 frames.
		Character.TimeToFinish = 0.5f;
		Assert.True(Play.Until(() => C.IsEndGame, 30));
	}

	[Fact]
	public void TheEndOfARunFillsTheEndPanelSavesAndReports()
	{
		Play.Run(2);
		string output = Play.Output(() => { EndTheRun(); Engine.Frame(25); });
		// The ad line is absent in the first 25 frames after the end and must appear within the
		// next 10.
		Assert.DoesNotContain("Ad:", output);
		string later = Play.Output(() => Engine.Frame(10));
		Assert.Contains("Ad: full-screen ad shows", later);
		// Point is still valid after the end, and the score label and both saved path values must
		// equal it.
		Assert.Equal(Point.ToString(), Play.Label("Panel - EndGame/Scores/UILabel - Score - Right"));
		Assert.Equal(Point, PlayerPrefs.GetInt("MaxTotalPath"));
		Assert.Equal(Point, PlayerPrefs.GetInt("max_path"));
		Assert.Equal(Character.CountStars, PlayerPrefs.GetInt("stars"));
		// The stat report is logged during the ending.
		Assert.Contains("add_stat: ok", output);
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void PauseShowsTheScoresAndEscapeToggles()
	{
		Play.Run(2);
		Engine.Frame(30);
		Play.Do("press Desher clickPause");
		// Pause shows its panel with the scores and hides the in-run GUI.
		Assert.True(Play.Find("Panel - Pause").activeSelf && !Play.Find("Panel - GUI").activeSelf);
		Assert.Equal(Point.ToString(), Play.Label("Panel - Pause/Scores/UILabel - Score - Right"));
		int point = Point;
		Engine.Frame(10);
		// While paused, the point does not advance.
		Assert.Equal(point, Point);
		Play.Do("key Escape");
		Assert.False(Play.Find("Panel - Pause").activeSelf);
		Engine.Frame(10);
		Assert.True(Point > point);
		Play.Do("key Escape");
		// A second Escape pauses again, so Escape toggles.
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void ReplayRestartsAtTheFirstLocation()
	{
		Play.Run(1);
		GeneratorLocation generator = GeneratorLocation.Instance;
		Play.Until(() => !generator.firstLocation.gameObject.activeSelf, 400);
		EndTheRun();
		// This snapshot lets the test tell newly activated locations from those left over from the
		// first run.
		Location[] activeAtReplay = generator.activeLocation.ToArray();
		Play.Do("press Desher ReplayGame");
		Engine.Frame();
		Assert.Equal(generator.firstLocation, generator.activeLocation[0]);
		Assert.Equal(3, generator.activeLocation.Count);
		// The runner restarts within 0.5 of the first location's first point, with the path label
		// back at 0.
		Assert.True(Vector3.Distance(C.transform.position, generator.firstLocation.GetTransforms()[0].position) < 0.5f);
		Assert.Equal("0", Play.Label("Label - Total Path"));
		Assert.False(C.IsEndGame);
		// The run goes on past locations that were inactive at the replay, each set at its predecessor's end.
		Assert.True(Play.Until(() => Point > 4 * RunScene.PointsPerLocation, 3000));
		Assert.Contains(generator.activeLocation, l => l != generator.firstLocation && !activeAtReplay.Contains(l));
		// Each active location must start within 0.01 of the target of the location before it.
		for (int i = 1; i < generator.activeLocation.Count; i++)
			Assert.True(Vector3.Distance(generator.activeLocation[i].transform.position, generator.activeLocation[i - 1].target.position) < 0.01f);
		Assert.False(C.IsEndGame);
	}

	[Fact]
	public void AReplayedRunCountsAfreshAndAShorterOneKeepsTheRecord()
	{
		Play.Run(2, () => { PlayerPrefs.SetInt("KeysCount", 2); PlayerPrefs.SetInt("max_path", 1000); });
		// The jump is done in the first run so that the second run's report can show it was not
		// carried over.
		Play.Do("key UpArrow");
		Assert.True(Play.Until(() => Play.Find("Panel - Key").activeSelf, 150));
		Play.Do("press Desher KeyResume");
		EndTheRun();
		// The first run's saved record is kept for comparison.
		int record = PlayerPrefs.GetInt("MaxTotalPath");
		Play.Do("press Desher ReplayGame");
		// With 0.9 seconds left, one frame is enough for the key panel to reappear in the replay.
		Character.TimeToFinish = 0.9f;
		Engine.Frame();
		Assert.True(Play.Find("Panel - Key").activeSelf);
		Play.Do("press Desher KeyResume");
		string output = Play.Output(EndTheRun);
		// The second run's report counts jumps from zero, even though the first run had a jump.
		Assert.Contains("&jumps_count=0&", output);
		// The shorter replay leaves the saved record unchanged.
		Assert.Equal(record, PlayerPrefs.GetInt("MaxTotalPath"));
	}

	[Fact]
	public void TheShopFromTheEndPanelAndBack()
	{
		Play.Run(2);
		EndTheRun();
		Play.Do("press Desher FromEndToShop");
		Assert.True(Play.Find("Panel - Shop").activeSelf && !C.IsEndGame);
		// The shop label shows Shop.gold as text.
		Assert.Equal(Shop.gold.ToString(), Play.Label("Panel - Shop/Score - Label/UILabel - Shop Count Stars"));
		Play.Do("press Shop FromShopToEnd");
		// Returning from the shop restores the end state and hides the shop.
		Assert.True(C.IsEndGame && !Play.Find("Panel - Shop").activeSelf);
	}

	[Fact]
	public void TheCameraFollowsAndWidensInFastRuns()
	{
		Play.Run(2);
		Character.TimeToFinish = 60;
		Engine.Frame(60);
		Transform camera = Play.Find("Main Camera").transform;
		// After 60 frames the camera is within 1.5 units of CameraTarget, with a field of view of
		// 58 (rounded to whole degrees).
		Assert.True(Vector3.Distance(camera.position, Play.Find("CameraTarget").transform.position) < 1.5f);
		Assert.Equal(58f, C._MainCamera.fieldOfView, 0);
		Play.Do("key LeftArrow");
		Engine.Frame(40);
		// A left move shifts the camera target to x -1 within 40 frames.
		Assert.Equal(-1f, Play.Find("CameraTarget").transform.localPosition.x, 2);
		C.SetRunType(Character.RunType.RT_MOTOROLLER);
		Engine.Frame(30);
		// Thirty frames on the scooter widen the field of view past 65.
		Assert.True(C._MainCamera.fieldOfView > 65);
	}

	[Fact]
	public void SoundFollowsTheSavedPreference()
	{
		Play.Run(1, () => PlayerPrefs.SetInt("Sound state", 0));
		Play.Do("key UpArrow");
		// With "Sound state" at 0 a jump plays nothing; lastPlayed stays null.
		Assert.Null(C.LocalAudio.audio.lastPlayed);
		Play.Run(1);
		Play.Do("key UpArrow");
		// The second Run has no setup action, and a jump then plays usualjump.
		Assert.Equal(C.usualjump, C.LocalAudio.audio.lastPlayed);
	}

	[Fact]
	public void BackQuoteTogglesTheTuningLabels()
	{
		Play.Run(2);
		Assert.DoesNotContain("GUI:", Play.Do("print"));
		Play.Do("key BackQuote");
		// BackQuote toggles the GUI: lines in the print dump, which start with S: 10 when shown.
		Assert.Contains("GUI: S: 10", Play.Do("print"));
		Play.Do("key BackQuote");
		Assert.DoesNotContain("GUI:", Play.Do("print"));
	}
}
