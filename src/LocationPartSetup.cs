/*
 * Converts a scene part once per enable. A copy of model is made, its Root child becomes the new
 * root, and the other children plus the scene part's Path are reparented under it. A Location
 * added to the root points at that Path and at the copy's Pivot. The root takes the scene part's
 * position, tagName and the model's name, and then the copy's wrapper and the old scene part are
 * destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LocationPartSetup : MonoBehaviour {
	
	public	Location				locationPartInScene						=	null;

	// Model Part
	public	GameObject				model									=	null;
	public	string					rootPivotName							=	"Root";

	public	string					targetPivotName							=	"Pivot";

	public	string					tagName									=	null;
	
	private	GameObject				m_targetPivot							=	null;

	void	Awake() {
		enabled = false;
	}

	void	Update() {
		
		GameObject	go = Instantiate(model) as GameObject;

		// Reset Position & Rotation
		GameObject	goRoot		=	null;
		GameObject	goTarget	=	null;

		// in model
		GameObject	goPivotInModel		=	null;

		List<GameObject> builds = new List<GameObject>();

		for (int i=0; i < go.transform.GetChildCount(); i++) {

			GameObject curr = go.transform.GetChild(i).gameObject;
			
			// Names are matched with Contains and the last match wins. A pivot child that is not
			// the root also lands in builds.
			if (curr.name.Contains(rootPivotName)) {
				goRoot =	curr;
			}
			else {
				builds.Add(curr);
			}
			
			if (curr.name.Contains(targetPivotName)) {
				goTarget			=	curr;
				
				m_targetPivot		=	goTarget;
			}
			
		}

		// The root's rotation is zeroed before children attach, and the pivot copies the rotation
		// of the scene part's Pivot.
		goRoot.transform.eulerAngles = Vector3.zero;

		goPivotInModel = GetObjectByName(locationPartInScene.gameObject, targetPivotName);

		goTarget.transform.rotation = goPivotInModel.transform.rotation;

		foreach	(GameObject build in builds) {

			build.transform.parent = goRoot.transform;
			
		}

		GameObject	goPath	= GetObjectByName(locationPartInScene.gameObject, "Path");

		Vector3 pos	=	locationPartInScene.transform.position;

		goRoot.transform.position = pos;

		goPath.transform.parent = goRoot.transform;
		
		Location l = goRoot.AddComponent<Location>();
		
		l.pathObject	=	goPath.transform;

		l.target		=	goTarget.transform;

		goRoot.tag	=	tagName;

		// Detached from the copy, so destroying the copy below keeps the root.
		goRoot.transform.parent	=	null;

		goRoot.name	=	model.name;
		
		DestroyImmediate(go);

		DestroyImmediate(locationPartInScene.gameObject);

		builds.Clear();

		builds = null;

		enabled	=	false;
	
	}

	/// <summary>
	/// Checks direct children only and returns the first exact name match, or null.
	/// </summary>
	public GameObject	GetObjectByName(GameObject part, string name) {
		
		for (int i=0; i < part.transform.GetChildCount(); i++) {
			if (part.transform.GetChild(i).name == name) {
				return part.transform.GetChild(i).gameObject;
			}
		}
		
		return null;
		
	}

}
