// The editor scene, run in edit mode (only [ExecuteInEditMode] classes get callbacks): a ground and a
// path parent for GeneratorPivots, a location piece and a model asset for LocationPartSetup, a character
// with a model parent for CharacterSetup, and an AxisTest object.
using UnityEngine;
using static Build;

public static class EditorScene
{
	public static void Create()
	{
		GameObject ground = Make("Ground", null, 0, -0.5f, 0);
		ground.transform.localScale = new Vector3(100, 1, 100);
		GameObject pathRoot = Make("PathRoot", null, 0, 3, 0);
		GeneratorPivots pivots = Make("Pivots").AddComponent<GeneratorPivots>();
		pivots.parent = pathRoot;
		pivots.ground = ground;
		pivots.m_pathPointPrefab = Asset(Make("PathPoint"));
		pivots.m_pathPointPrefab.AddComponent<PathPoint>();
		pivots.pivotCount = 5;
		pivots.distance = 2;
		pivots.incrementRotateOnY = 10;
		pivots.offsetOnYWhenRaycast = 0.5f;

		GameObject piece = Make("LocationPiece", null, 10, 0, 0);
		piece.AddComponent<Location>();
		GameObject path = Make("Path", piece);
		for (int i = 0; i < 3; i++) Make("Point " + i, path, 0, 0, i);
		Make("Pivot", piece, 0, 0, 3).transform.localEulerAngles = new Vector3(0, 30, 0);
		GameObject model = Make("Street_01");
		Make("Root", model);
		Make("Pivot", model, 0, 0, 3);
		Make("House", model, 2, 0, 1);
		Make("Lamp", model, -2, 0, 2);
		LocationPartSetup partSetup = Make("LocationSetup").AddComponent<LocationPartSetup>();
		partSetup.locationPartInScene = piece.GetComponent<Location>();
		partSetup.model = Asset(model);
		partSetup.tagName = "Location";

		GameObject desher = Make("Desher");
		Character character = desher.AddComponent<Character>();
		GameObject modelParent = Make("ModelParent", desher);
		character.model = Make("OldModel A", modelParent);
		Make("OldModel B", modelParent);
		Make("OldModel C", modelParent);
		CharacterSetup characterSetup = Make("CharacterSetupTool").AddComponent<CharacterSetup>();
		characterSetup.model = Asset(Make("NewModel"));
		characterSetup.character = character;
		characterSetup.modelParent = modelParent;

		Make("AxisTest").AddComponent<AxisTest>();
	}
}
