// The run scene (run_scene), built in code the way the scene file wires it: the track of locations,
// the runner "Desher" with its tracers and trigger, the controllers, camera, UI panels and the shop,
// and the prefab assets that the game instantiates (boards, vehicles, stars, pickups, checkpoint).
using System.Reflection;
using UnityEngine;
using static Build;

public static class RunScene
{
	/// <summary>
	/// Each location holds 50 points spaced 0.5 apart, so it is 25 units long.
	/// </summary>
	public const int PointsPerLocation = 50;
	/// <summary>
	/// Its mask is 1 &lt;&lt; 8 = 256.
	/// </summary>
	public const int RunUpLayer = 8;

	public static void Create()
	{
		// Locations come first, so that their Awake runs before the generator's.
		Location first = null;
		for (int i = 0; i < 6; i++)
		{
			// The six locations start at z = 0, 25, 50, 75, 100 and 125, so each begins where the
			// one before ends.
			Location location = MakeLocation("Location" + i, i * PointsPerLocation * 0.5f);
			if (i == 0) first = location;
		}
		// Only the first location is handed to the generator.
		Make("LocationGenerator").AddComponent<GeneratorLocation>().firstLocation = first;

		GameObject controller = Make("CharController");
		CharController charController = controller.AddComponent<CharController>();
		Make("InputSystem").AddComponent<InputSystem>();
		Make("AdController").AddComponent<AdController>();
		Make("QuitController").AddComponent<QuitController>();

		// The camera starts at the same offset, (0, 1.4, -3), that CameraTarget later gets
		// relative to the runner.
		GameObject cameraObject = Make("Main Camera", null, 0, 1.4f, -3);
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.fieldOfView = 58;
		CameraTranslate cameraTranslate = cameraObject.AddComponent<CameraTranslate>();
		cameraTranslate.speedMove = 5;
		cameraTranslate.speedMoveY = 5;
		AudioListener listener = cameraObject.AddComponent<AudioListener>();
		// One audio source serves the music and every effect (LocalAudio.audio), so sound off mutes them all.
		AudioSource music = cameraObject.AddComponent<AudioSource>();

		// UI, far below the track so that it takes no part in its physics.
		GameObject anchor = Make("Anchor", Make("Camera", Make("UI Root (2D)", null, 0, -10000, 0)));
		GameObject gui = Make("Panel - GUI", anchor);
		Label("Label - Total Path", gui);
		Label("Label - Stars", gui);
		Label("Label - Time", gui);
		Bar("Progress Bar - Elf", gui);
		Bar("Progress Bar - Rocket Max", gui);
		Bar("Progress Bar - Rocket", gui);
		UILabel addTime = Label("Label - Add Time", gui);
		// The colour tween is attached to the add-time label and both are handed to the character.
		TweenColor addTimeTween = addTime.gameObject.AddComponent<TweenColor>();
		GameObject pause = Make("Panel - Pause", anchor, active: false);
		Scores(pause);
		GameObject end = Make("Panel - EndGame", anchor, active: false);
		Scores(end);
		// The end panel gets its own pair of star and key count labels, named like the pair
		// ShopBuild creates in the shop panel.
		GameObject endScore = Make("Score - Label", end);
		Label("UILabel - Shop Count Stars", endScore);
		Label("UILabel - Shop Count Keys", endScore);
		GameObject keyPanel = Make("Panel - Key", anchor, active: false);
		Label("Label - Key Offer", keyPanel, "Use a key?");
		Shop shop = ShopBuild.Make(anchor, Make("Shop"));
		shop.guipanel = gui;
		shop.endgamepanel = end;
		// In this scene the shop's main panel is an empty, inactive placeholder.
		shop.mainPanel = Make("Panel - Main", anchor, active: false);

		// The prize is built with onTrack false, so its root carries no Obstacle or Prize, only
		// the collider child with a MeshRenderer.
		Make("PrizeManager").AddComponent<PrizeManager>().prizes = new[] { Pickup("Podarok", "podarok_01", false) };

		// The runner, after the controller and the shop, so that its Start runs after theirs and it
		// waits for Space.
		GameObject desher = Make("Desher");
		Character character = desher.AddComponent<Character>();
		desher.AddComponent<RunPathController>();
		GameObject horizontal = Make("Horizontal", desher);
		GameObject vertical = Make("Vertical", horizontal);
		GameObject model = Make("Model", vertical);
		Animation animation = model.AddComponent<Animation>();
		// Each public AnimationClip field of Character gets a clip named after the field with
		// "animation" removed. The same clip object is added to the model's Animation and stored
		// in the field.
		foreach (FieldInfo field in typeof(Character).GetFields())
			if (field.FieldType == typeof(AnimationClip))
			{
				string name = field.Name.Replace("animation", "");
				bool loop = name.Contains("Run") || name == "ElfFly";
				// Lengths: HeadOnCollision 1 s, names containing "Jump" 0.6 s, every other name
				// 0.5 s. Names containing "Run", and ElfFly, loop.
				AnimationClip clip = new AnimationClip(name, name == "HeadOnCollision" ? 1f : name.Contains("Jump") ? 0.6f : 0.5f, loop);
				animation.clips.Add(clip);
				field.SetValue(character, clip);
			}
		character.model = model;
		// The vehicle and power-up models sit under the runner's model and start hidden.
		character.motoroller = Make("motoroller", model, active: false);
		character.roket = Make("roket", model, active: false);
		character.elf = Make("elf", model, active: false);
		character.transformHorizontal = horizontal.transform;
		character.transformVertical = vertical.transform;
		character.jumpSideEasyType = iTween.EaseType.linear;
		character.jumpSideTime = 0.3f;
		character.jumpMaxSpeed = 4;
		character.jumpAcceleration = 6;
		character._MainCamera = camera;
		character.LocalAudio = listener;
		character.music = music;
		foreach (FieldInfo field in typeof(Character).GetFields())
			if (field.FieldType == typeof(AudioClip)) field.SetValue(character, new AudioClip(field.Name));
		// The same stun object, and the same stun2 asset, are given to CharacterTrigger below.
		GameObject stun = Make("effect_stun1", vertical, 0, 1.4f, 0);
		character.effect_stun1 = stun;
		character.effect_stun2 = Asset(Make("StunEffect"));
		character.effect_elf = Make("effect_elf", desher, active: false);
		character.effect_rocket = Make("effect_rocket", desher, active: false);
		character.effect_snow = Make("effect_snow", desher, active: false);
		character.effect_exploses = Make("effect_exploses", desher, active: false);
		character.guipanel = gui;
		character.shoppanel = shop.shoppanel;
		character.shop = shop;
		character.shopboostpanel = shop.shopboostpanel;
		character.shoppersonpanel = shop.shoppersonpanel;
		character.shopstorepanel = shop.shopstorepanel;
		character.endgamepanel = end;
		character.gamepausepanel = pause;
		character.keypanel = keyPanel;
		character.DesherSkin = new GUISkin();
		character.AddTimeLabel = addTime;
		character.AddTimeTween = addTimeTween;
		character.add_score_url = Server + "add_score.php";
		character.add_stat_url = Server + "add_stat.php";
		character.cur_ver = 1;
		// Each board gets its own obstacle type, collider height and vertical offset.
		character.obstaclePrefabs = new[] {
			Board("BoardUp", "Board_up", Obstacle.Type.T_UP, 0.2f, 0.4f),
			Board("BoardDown", "Board_down", Obstacle.Type.T_DOWN, 1.1f, 0.4f),
			Board("BoardMiddle", "Board_middle", Obstacle.Type.T_UPDOWN, 0.9f, 0.3f) };
		// The trailer is built with stops false, so it gets only its body collider and no
		// PrizePivot.
		GameObject trailer = Vehicle("Pricep", "B_Pricep_01", 1f, 1.5f, false);
		Obstacle trailerObstacle = trailer.GetComponent<Obstacle>();
		trailerObstacle.Wagon = trailer;
		trailerObstacle.delayWagon = 4;
		GameObject truckGreen = Vehicle("TruckGreen", "TruckGreen", 1f, 2.5f, true);
		truckGreen.GetComponent<Obstacle>().Wagon = Asset(trailer);
		truckGreen.GetComponent<Obstacle>().delayWagon = 4;
		GameObject truckRed = Vehicle("TruckRed", "TruckRed", 1.5f, 3f, true);
		// GetChild(0) is the body collider that Vehicle creates first, here "TruckRed". The roof
		// box is 0.9 by 0.6 by 4, set at y 0.8 and z 1 with its centre shifted -1.5 in z.
		GameObject roof = Boxed("runup_col", truckRed.transform.GetChild(0).gameObject, 0, 0.8f, 1f, 0.9f, 0.6f, 4f, 0, -1.5f);
		roof.layer = RunUpLayer;
		roof.AddComponent<runup>();
		// The roof sits on RunUpLayer with the runup marker, and the truck's type is switched to
		// T_CAN_RUNUP.
		truckRed.GetComponent<Obstacle>().type = Obstacle.Type.T_CAN_RUNUP;
		character.moveObstaclePrefabs = new[] { Asset(Vehicle("Jeep", "Jeep", 2f, 1.8f, true)), Asset(truckRed), Asset(truckGreen) };
		character.CheckPointObstaclePrefabs = new[] { Checkpoint() };
		character.starPrefab = Pickup("Star", "Star", true);
		character.motorollerPrefab = Pickup("Motoroller", "motoroller_01", true);
		character.roketPrefab = Pickup("Roket", "roket_01", true);

		// The box is 0.5 by 1.2 by 0.5 with its centre raised 0.6, so it spans 0 to 1.2 above the
		// vertical pivot.
		GameObject trigger = Boxed("Trigger", vertical, 0, 0, 0, 0.5f, 1.2f, 0.5f, 0.6f);
		CharacterTrigger characterTrigger = trigger.AddComponent<CharacterTrigger>();
		characterTrigger.character = character;
		characterTrigger.LocalAudio = listener;
		characterTrigger.effect_star = Asset(Make("StarEffect"));
		characterTrigger.effect_stun1 = stun;
		characterTrigger.effect_stun2 = character.effect_stun2;

		GameObject[] tracers = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// Tracers sit at local x -1, 0 and 1, and their placement is cast from 0, 1 and 2.
			tracers[i] = Make("VerticalTracer " + i, desher, i - 1, 0, 0);
			VerticalTracer tracer = tracers[i].AddComponent<VerticalTracer>();
			tracer.typePlacement = (VerticalTracer.T_PLACEMENT)i;
			tracer.layerObstacleCanRunUp = RunUpLayer;
			tracer.layerMaskCheckRunUp = 1 << RunUpLayer;
			tracer.layerMaskPickRoof = 1 << RunUpLayer;
			// Each tracer has a thin trigger box, 0.02 deep, at z 0.5 with its centre raised 0.5.
			Boxed("trigger", tracers[i], 0, 0, 0.5f, 0.3f, 1f, 0.02f, 0.5f).AddComponent<VerticalTracerTrigger>();
		}

		GameObject target = Make("CameraTarget", desher, 0, 1.4f, -3);
		TargetTranslate targetTranslate = target.AddComponent<TargetTranslate>();
		targetTranslate.horizontalTarget = horizontal.transform;
		targetTranslate.verticalTarget = vertical.transform;
		targetTranslate.easyType = iTween.EaseType.linear;
		targetTranslate.time = 0.2f;
		targetTranslate.marginPosX = 1;
		cameraTranslate.target = target.transform;

		charController.character = character;
		charController.characterTrigger = characterTrigger;
		charController.verticalPivot = vertical.transform;
		charController.layerMaskCheckRunUp = 1 << RunUpLayer;
		// The middle tracer, at x 0, is the one the controller follows.
		charController.verticalTracer = tracers[1].transform;
		charController.model = model;

		// The remaining components, started as the scene would start them.
		ObstacleParts();
	}

	/// <summary>ObstacleGenerator with a scheme, PullManager with a PulledObject, and a TweenTest object.</summary>
	static void ObstacleParts()
	{
		GameObject generatorObject = Make("ObstacleGenerator");
		ObstacleGenerator generator = generatorObject.AddComponent<ObstacleGenerator>();
		// The generator gets its own prefab set, separate from the character's.
		generator.obstaclePrefabs = new[] { Board("GenBoard", "Board_up", Obstacle.Type.T_UP, 0.2f, 0.4f).GetComponent<Obstacle>() };
		generator.moveObstaclePrefabs = new[] { Asset(Vehicle("GenJeep", "Jeep", 2f, 1.8f, true)).GetComponent<Obstacle>() };
		generator.starPrefab = Pickup("GenStar", "Star", true).GetComponent<Obstacle>();
		generator.starPrefab.specialCount = 6;
		// These pickups get a PrizePivot child, which the character's pickups do not.
		generator.motorollerPrefab = Pickup("GenMotoroller", "motoroller_01", true, true).GetComponent<Obstacle>();
		generator.roketPrefab = Pickup("GenRoket", "roket_01", true, true).GetComponent<Obstacle>();
		GameObject scheme = Make("Scheme", generatorObject);
		ObstacleScheme obstacleScheme = scheme.AddComponent<ObstacleScheme>();
		obstacleScheme.left = Make("Left", scheme);
		obstacleScheme.middle = Make("Middle", scheme);
		obstacleScheme.right = Make("Right", scheme);
		// The left lane holds the jeep at index 2 and a board at index 0, the right lane a board
		// at index 1; the middle lane is empty.
		Component(obstacleScheme.left, generator.moveObstaclePrefabs[0], 2);
		Component(obstacleScheme.left, generator.obstaclePrefabs[0], 0);
		Component(obstacleScheme.right, generator.obstaclePrefabs[0], 1);
		generator.schemes = new[] { obstacleScheme };

		PullManager pull = Make("PullManager").AddComponent<PullManager>();
		pull.scanPulledObjectsWhenStart = true;
		Make("Pulled").AddComponent<PulledObject>().numCopies = 2;

		Make("TweenTest").AddComponent<TweenTest>();
	}

	static void Component(GameObject lane, Obstacle prefab, int index)
	{
		SchemeComponent component = lane.AddComponent<SchemeComponent>();
		component.obstaclePrefab = prefab;
		component.index = index;
	}

	static Location MakeLocation(string name, float z)
	{
		GameObject root = Make(name, null, 0, 0, z);
		root.tag = "Location";
		Location location = root.AddComponent<Location>();
		GameObject path = Make("Path", root);
		for (int i = 0; i < PointsPerLocation; i++)
		{
			// Points lie at local z 0, 0.5 and so on up to 24.5; each keeps its index and allows
			// all three rows.
			PathPoint point = Make("Point " + i, path, 0, 0, i * 0.5f).AddComponent<PathPoint>();
			point.index = i;
			point.isAllowOnRow = new[] { true, true, true };
		}
		location.pathObject = path.transform;
		// The target sits at local z 25, where the next location starts.
		location.target = Make("Target", root, 0, 0, PointsPerLocation * 0.5f).transform;
		GeneratorPivots pivots = Make("Pivots", root).AddComponent<GeneratorPivots>();
		pivots.pivotCount = PointsPerLocation;
		pivots.parent = path;
		pivots.distance = 0.5f;
		// The box is 3.5 wide, 2 high and 0.5 deep, at z 12 with its centre raised 1.
		Boxed("long_jump_col", root, 0, 0, 12, 3.5f, 2f, 0.5f, 1f);
		return location;
	}

	static void Bar(string name, GameObject parent)
	{
		GameObject bar = Make(name, parent);
		// Sliders start at 0, so Program.Screen prints "= 0" until they change.
		bar.AddComponent<UISlider>().sliderValue = 0;
		Sprite("Background", bar);
		Sprite("Foreground", bar);
	}

	static void Scores(GameObject panel)
	{
		GameObject scores = Make("Scores", panel);
		foreach (string name in new[] { "Score", "Checkpoint", "Stars", "Prizes" })
			Label("UILabel - " + name + " - Right", scores);
	}

	static GameObject Board(string name, string colliderName, Obstacle.Type type, float y, float height)
	{
		GameObject root = Make(name);
		Obstacle obstacle = root.AddComponent<Obstacle>();
		obstacle.moveType = Obstacle.MoveType.MT_STATIC;
		obstacle.type = type;
		Animation fall = root.AddComponent<Animation>();
		// The clips are SourceState (0.1 s) and Fall (1 s), neither looping.
		fall.clips.Add(new AnimationClip("SourceState", 0.1f, false));
		fall.clips.Add(new AnimationClip("Fall", 1f, false));
		obstacle.fall = fall;
		GameObject model = Make("model", root);
		Boxed(colliderName, model, 0, y, 0, 0.9f, height, 0.2f);
		obstacle.model = model;
		// The prize pivot sits 0.3 up and 1.5 back from the model.
		obstacle.pivotForPrize = Make("PrizePivot", model, 0, 0.3f, -1.5f);
		return Asset(root);
	}

	static GameObject Vehicle(string name, string body, float speed, float length, bool stops)
	{
		GameObject root = Make(name);
		Obstacle obstacle = root.AddComponent<Obstacle>();
		obstacle.moveType = Obstacle.MoveType.MT_MOVE;
		obstacle.type = Obstacle.Type.T_FULL;
		obstacle.speed = speed;
		// The same speed goes to both the Obstacle and the RunPathController.
		root.AddComponent<RunPathController>().speed = speed;
		// With its centre raised 0.45, the 0.9-high body reaches from 0 to 0.9.
		GameObject model = Boxed(body, root, 0, 0, 0, 0.9f, 0.9f, length, 0.45f);
		obstacle.model = model;
		if (stops)
		{
			// For the 1.8-long jeep this box sits at z -1.2, 0.3 beyond the body's end at -0.9.
			Boxed("stop_col", model, 0, 0.5f, -length / 2 - 0.3f, 0.8f, 0.8f, 0.4f).AddComponent<StopTraffic>();
			// The jump collider sits at y 1.4, above the body's top at 0.9.
			Boxed("jump_col", model, 0, 1.4f, 0, 0.9f, 0.3f, length);
			// The side colliders sit at x ±0.5 and run 80% of the length.
			Boxed("left_col", model, -0.5f, 0.45f, 0, 0.1f, 0.6f, length * 0.8f);
			Boxed("right_col", model, 0.5f, 0.45f, 0, 0.1f, 0.6f, length * 0.8f);
			obstacle.pivotForPrize = Make("PrizePivot", model, 0, 1.2f, 0);
		}
		// Unlike the other builders, Vehicle returns the root without Asset. Callers apply it
		// themselves, which lets TruckRed get its roof first.
		return root;
	}

	/// <summary>A collectible: the root holds Obstacle and Prize, its first child the named collider.</summary>
	static GameObject Pickup(string name, string colliderName, bool onTrack, bool prizePivot = false)
	{
		GameObject root = Make(name);
		GameObject model = Boxed(colliderName, root, 0, 0, 0, 0.4f, 0.4f, 0.4f);
		model.AddComponent<MeshRenderer>();
		// Off the track a pickup is only a collider with a MeshRenderer.
		if (onTrack)
		{
			Obstacle obstacle = root.AddComponent<Obstacle>();
			obstacle.type = Obstacle.Type.T_POWERUP;
			obstacle.model = model;
			root.AddComponent<Prize>();
			if (prizePivot) obstacle.pivotForPrize = Make("PrizePivot", root);
		}
		return Asset(root);
	}

	static GameObject Checkpoint()
	{
		GameObject root = Make("Checkpoint");
		Obstacle obstacle = root.AddComponent<Obstacle>();
		obstacle.type = Obstacle.Type.T_CHECKPOINT;
		GameObject arch = Make("Arch", root);
		Boxed("ARKA_checkpoint", arch, 0, 0, 0, 3.5f, 3f, 0.5f, 1.5f);
		// Both fireworks start inactive, 1.5 to each side and 3 up.
		obstacle.fireworks = new[] { Make("Fireworks L", arch, -1.5f, 3, 0, false), Make("Fireworks R", arch, 1.5f, 3, 0, false) };
		return Asset(root);
	}
}
