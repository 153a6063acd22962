/*
 * Holds a prize's visual child, and for objects whose name contains "Star" it turns the model of
 * the attached Obstacle about its z axis.
 */
using UnityEngine;

public class Prize : MonoBehaviour {
	public string type;
	private Transform child;
	private MeshRenderer _childMR;
	private float last_pos=-100;
	
	private float x,y,z;
	
	public bool rot = false;
	
	private bool IsStar;
	
	
	void Update()
	{
		if(rot)
		{
			rot =false;			
		}
		//Если это монета
		if(IsStar)
		{
			//если последняя позиция отличается от текущей - вычисляем реальный поворот и выравниввем монету
			//это нужно потому что координаты монеты не равномерные
			if(last_pos != (last_pos = GetComponent<Obstacle>().current_pos))
			{
				// When current_pos is 14, 14 % 12 is 2, and 2 * 15 gives 30 degrees, so the angle
				// repeats every 12 positions.
				z = GetComponent<Obstacle>().current_pos % 12 * 15;
				GetComponent<Obstacle>().model.transform.rotation.eulerAngles.Set(0, 0, z);
				// Rotating by the negated current z and then by the new z sets the model's z
				// rotation to that angle.
				GetComponent<Obstacle>().model.transform.Rotate(0, 0, -GetComponent<Obstacle>().model.transform.rotation.eulerAngles.z);
				GetComponent<Obstacle>().model.transform.Rotate(0, 0, z);
			}
			
			//вращаем монету
			z = Time.deltaTime*10 * 27;
			// 10 * 27 gives a spin of 270 degrees per second.
			GetComponent<Obstacle>().model.transform.Rotate(0, 0, z);
		}
	}

	void Start () {
	}
	
	
	void OnEnable(){}
	void Awake()
	{
		// SetOffset relies on child and _childMR found here, so it needs an object that has a
		// child.
		if(transform.GetChildCount() > 0)
		{
			child = transform.GetChild(0);
			_childMR = GetComponentInChildren<MeshRenderer>();			
		}
		
		IsStar = name.Contains("Star");
	}
	
	public void SetOffset(Vector3 _offset)
	{
		child.localPosition = _offset;
		child.gameObject.SetActive(true);
		_childMR.enabled = true;
	}	
}
