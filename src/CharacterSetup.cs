/*
 * Replaces the character's model in edit mode: each time the component is enabled, one Update
 * clears modelParent, spawns a copy of model there and assigns it to character.model.
 */
using UnityEngine;

[ExecuteInEditMode]
public class	CharacterSetup	:	MonoBehaviour {
	
	public	GameObject	model								=	null;

	public	Character	character							=	null;

	public	GameObject	modelParent							=	null;
	
	public	Vector3		localPosition						=	Vector3.zero;

	void	Awake() {
		// Starts disabled, so the rebuild runs only when the component is enabled by hand.
		enabled = false;
	}
	
	void	Update() {
		
		for (int i=modelParent.transform.GetChildCount() - 1; i >= 0; i--) {
			
			// Destroyed from the last index down, so every old model is removed.
			DestroyImmediate(modelParent.transform.GetChild(i).gameObject);
			
		}
		
		GameObject go = Instantiate(	model	) as GameObject;

		go.transform.parent = modelParent.transform;

		go.transform.localPosition = localPosition;

		character.model = go;

		enabled = false;
		
	}
	
}
