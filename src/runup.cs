using UnityEngine;

/// <summary>
/// Marks a roof collider; CharacterTrigger sets detect_clsn while the runner touches it.
/// </summary>
public class runup : MonoBehaviour {
	public bool detect_clsn;
}
