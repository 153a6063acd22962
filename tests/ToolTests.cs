// Editor tools in the editor scene, and the remaining components in the run scene.
using System.Linq;
using UnityEngine;
using Xunit;

public class ToolTests
{
	static void Set(string line)
	{
		// The set command is followed by one frame so that the edited component acts on the new
		// value.
		Play.Do("set " + line);
		Engine.Frame();
	}

	[Fact]
	public void GeneratorPivotsDropsPointsOntoTheGroundAndDeletesThem()
	{
		Play.Load("editor");
		Set("Pivots GeneratorPivots isGenerate true");
		PathPoint[] points = Play.Find("PathRoot").GetComponentsInChildren<PathPoint>();
		// Generating gives five points, indexed 0 to 4 in child order.
		Assert.Equal(new[] { 0, 1, 2, 3, 4 }, points.Select(p => p.index));
		Assert.All(points, p => Assert.Equal(0.5f, p.transform.position.y, 3));
		// Points sit at height 0.5 and are 2 apart, and point 2 faces 20 degrees about y.
		Assert.Equal(2f, Vector3.Distance(points[1].transform.position, points[2].transform.position), 3);
		Assert.Equal(20f, points[2].transform.eulerAngles.y, 2);
		// Ground must be left without a Collider after generation.
		Assert.Null(Play.Find("Ground").GetComponent<Collider>());
		// isDelete removes every PathPoint under PathRoot.
		Set("Pivots GeneratorPivots isDelete true");
		Assert.Empty(Play.Find("PathRoot").GetComponentsInChildren<PathPoint>());
	}

	[Fact]
	public void LocationPartSetupRebuildsThePieceFromTheModel()
	{
		Play.Load("editor");
		Set("LocationSetup LocationPartSetup enabled true");
		GameObject root = Play.Find("Street_01");
		Location location = root.GetComponent<Location>();
		// The rebuilt piece is a tagged root at (10, 0, 0), with its path object as a direct child
		// holding three children.
		Assert.Equal("Location", root.tag);
		Assert.Null(root.transform.parent);
		Assert.Equal(new Vector3(10, 0, 0), root.transform.position);
		Assert.Equal(root.transform, location.pathObject.parent);
		Assert.Equal(3, location.pathObject.childCount);
		Assert.Equal("Pivot", location.target.name);
		// The target is a child named Pivot, turned 30 degrees about y.
		Assert.Equal(30f, location.target.eulerAngles.y, 2);
		// Children must come in exactly this order, with the Pivot first and the Path last.
		Assert.Equal(new[] { "Pivot", "House", "Lamp", "Path" }, root.transform.Cast<Transform>().Select(t => t.name));
		Assert.Null(Play.Find("LocationPiece"));
		// The source piece is gone, and the setup component switches itself off after one run.
		Assert.False(Play.Find("LocationSetup").GetComponent<LocationPartSetup>().enabled);
	}

	[Fact]
	public void CharacterSetupLeavesExactlyTheNewModel()
	{
		Play.Load("editor");
		Set("CharacterSetupTool CharacterSetup enabled true");
		Transform parent = Play.Find("ModelParent").transform;
		// Exactly one child is left under ModelParent, and it is also the character's model.
		Assert.Equal(1, parent.childCount);
		Assert.Equal("NewModel(Clone)", parent.GetChild(0).name);
		Assert.Same(parent.GetChild(0).gameObject, Play.Find("Desher").GetComponent<Character>().model);
	}

	[Fact]
	public void AxisTestSetsOneAxisAndReadsTheOtherBack()
	{
		Play.Load("editor");
		AxisTest axis = Play.Find("AxisTest").GetComponent<AxisTest>();
		// A plain Play.Do sets the vector without a frame; the following Set raises the flag and
		// advances one frame so that the vector is applied.
		Play.Do("set AxisTest AxisTest up 1,0,0");
		Set("AxisTest AxisTest isSetUp true");
		Assert.Equal(Vector3.right, axis.transform.up);
		Assert.Equal(Vector3.forward, axis.forward);
		// After applying the up vector, the component reads forward back and clears its flag.
		Assert.False(axis.isSetUp);
		Play.Do("set AxisTest AxisTest forward 1,0,0");
		Set("AxisTest AxisTest isSetForward true");
		Assert.Equal(Vector3.right, axis.transform.forward);
		Assert.Equal(Vector3.up, axis.up);
	}

	[Fact]
	public void TweenTestReachesItsPointInFourTenths()
	{
		Play.Load("run");
		Transform tween = Play.Find("TweenTest").transform;
		Engine.Frame(7);
		// After 7 frames the tween is between heights 0 and 2; after 13 frames it is exactly at
		// (0, 2, 0) with no iTween left on the object.
		Assert.True(tween.position.y > 0 && tween.position.y < 2);
		Engine.Frame(6);
		Assert.Equal(new Vector3(0, 2, 0), tween.position);
		Assert.Equal(0, iTween.Count(tween.gameObject));
	}

	[Fact]
	public void PullManagerFillsItsPoolAtStartAndHandsOutInactiveCopies()
	{
		Play.Load("run");
		Engine.Frame();
		PullManager pull = PullManager.Instance;
		for (int i = 0; i < 3; i++)
		{
			// Each copy handed out is inactive and is activated here, so it is not handed out
			// again.
			PulledObject pulled = pull.Extract("Pulled");
			Assert.False(pulled.IsActive);
			pulled.SetActive(true);
		}
		// A fourth request returns null, so the pool held three free copies, and an unknown name
		// also returns null.
		Assert.Null(pull.Extract("Pulled"));
		Assert.Null(pull.Extract("Unknown"));
	}

	[Fact]
	public void ObstacleGeneratorPlacesSchemeObstaclesOnAPointAndLane()
	{
		Play.Load("run");
		Engine.Frame();
		ObstacleGenerator generator = ObstacleGenerator.Instance;
		PathPoint point = GeneratorLocation.Instance.path[10];
		Obstacle[] placed = new Obstacle[3];
		// The array is indexed by lane. The first call fills slot 0 with a board at the point's
		// position, shifted -1 sideways and listed in the point's obstacles.
		generator.GenerateFromScheme(point, ref placed);
		Assert.Equal("GenBoard(Clone)", placed[0].name);
		Assert.Null(placed[1]);
		Assert.Null(placed[2]);
		Assert.Equal(point.transform.position, placed[0].transform.position);
		Assert.Equal(-1f, placed[0].transform.GetChild(0).localPosition.x);
		Assert.Contains(placed[0], point.obstacles);
		generator.GenerateFromScheme(point, ref placed);
		// The second call fills slot 2 with track 3, so slot i holds track i + 1.
		Assert.Equal(3, placed[2].trackIndex);
		generator.GenerateFromScheme(point, ref placed);
		Assert.Equal("GenJeep(Clone)", placed[0].name);
		Assert.True(placed[0].gameObject.activeSelf);
		// Freeing an obstacle deactivates it.
		generator.FreeObstacle(placed[0]);
		Assert.False(placed[0].gameObject.activeSelf);
		// Five more boards use up every free GenBoard copy.
		for (int i = 0; i < 5; i++) generator.ObstacleInit(generator.obstaclePrefabs[0], point, 2);
		Assert.Null(generator.GetObstacleFromPull("GenBoard"));
		// A pool with no free copy gives no trailer, and nothing throws.
		placed[0].trailerPrefab = generator.obstaclePrefabs[0];
		Assert.Null(generator.GetTrailerObstacle(placed[0]));
	}

	[Fact]
	public void ObstacleGeneratorReusesItsPooledCopiesForStarsVehiclesAndTrailers()
	{
		Play.Load("run");
		Engine.Frame();
		ObstacleGenerator generator = ObstacleGenerator.Instance;
		PathPoint point = GeneratorLocation.Instance.path[10];
		GameObject star = generator.GetStar();
		Assert.Equal("GenStar(Clone)", star.name);
		Assert.False(star.activeSelf);
		// The final true argument asks for a pooled copy.
		Obstacle vehicle = generator.ObstacleInitFromArray(generator.moveObstaclePrefabs, point, 2, true);
		generator.FreeObstacle(vehicle);
		// Requesting again after freeing hands back the same vehicle, now moved to track 3.
		Assert.Same(vehicle, generator.ObstacleInitFromArray(generator.moveObstaclePrefabs, point, 3, true));
		Assert.Equal(3, vehicle.trackIndex);
		// A vehicle with a trailer prefab, placed on the track, brings a pooled trailer onto its path point.
		Obstacle jeep = generator.GetObstacleFromPull("GenJeep");
		jeep.trailerPrefab = generator.moveObstaclePrefabs[0];
		Play.Runner.SetObstacle(jeep.gameObject, 30, 2);
		Engine.Frame(40);
		Obstacle trailer = Play.Field<Obstacle>(jeep, "m_trailerObstacle");
		Assert.True(trailer != null && trailer != jeep && trailer.gameObject.activeSelf);
		Assert.Equal("GenJeep(Clone)", trailer.name);
		Assert.Equal(2, trailer.trackIndex);
		// The trailer is a different pooled copy on the jeep's track, moving at the jeep's speed.
		Assert.Equal(jeep.Speed, trailer.Speed);
	}
}
