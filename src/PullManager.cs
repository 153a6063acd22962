using System.Collections.Generic;
using UnityEngine;

//Singleton that manages the Objects to reuse.
//It can help with a preformance problem related to the creation and destruction of objects in Unity.
//It makes a small preparation step creating the objects that will be used later in the game
//and reactivates them for real usage when needed.

public class PullManager : MonoBehaviour
{
    public bool scanPulledObjectsWhenStart = false;
	
	private static PullManager m_instance = null;
    Dictionary<string, List<PulledObject>> m_pull = new Dictionary<string, List<PulledObject>>();
	
	void Start()
	{
		if(scanPulledObjectsWhenStart)
		{
        // Each scene object found gets its own copies, and the object itself is added to the pool
        // inactive.
        PulledObject[] pulledPrefabs = FindObjectsOfType(typeof(PulledObject)) as PulledObject[];
        foreach (PulledObject pulledPrefab in pulledPrefabs)
        {
            FillPull(pulledPrefab);
            AddCreatedObject(pulledPrefab);
        }
	}
	 }	
	
	/// <summary>
	/// Found lazily in the scene. Returns null and logs an error if none exists.
	/// </summary>
	public static PullManager Instance
    {
        get
        {
            if(m_instance == null)
            {
                m_instance = (PullManager)FindObjectOfType(typeof(PullManager));
                
                if (m_instance == null) 
                {
                    Debug.LogError("An instance of " + typeof(PullManager) + 
                       " is needed in the scene, but there is none.");
                }
            }
        
            return m_instance;
        }
    }
    
    //It must be called for each object type to reuse BEFORE that.
    public void FillPull(PulledObject prefab)
    {
        List<PulledObject> lpo = null;
        
        if (m_pull.ContainsKey(prefab.name))
        {
            lpo = m_pull[prefab.name];
        }
        else
        {
            lpo = new List<PulledObject>();
            m_pull.Add(prefab.name, lpo);
        }
        
        for (int i = 0; i < prefab.numCopies; i++)
        {
            GameObject newGo = (GameObject)Instantiate(prefab.gameObject);
            // The copy is renamed to the prefab name so Extract can find it under that key.
            newGo.name = prefab.name;
            PulledObject po = newGo.GetComponent<PulledObject>();
            po.SetActive(false);
            lpo.Add(po);
        }
    }
    
    //It adds an object that was created and will be reused like it was created by the pull.
    public void AddCreatedObject(PulledObject pulledObject)
    {
        List<PulledObject> lpo = null;
        
        if (m_pull.ContainsKey(pulledObject.name))
        {
            lpo = m_pull[pulledObject.name];
        }
        else
        {
            lpo = new List<PulledObject>();
            m_pull.Add(pulledObject.name, lpo);
        }
        
        pulledObject.SetActive(false);
        lpo.Add(pulledObject);
    }
    
    //Gets an instance of the object with name indicated from
    //the pool of objects reusable to instantiate it. It returns null if the pool has no 
    //available objects of that type.
    public PulledObject Extract(string name)
    {
        PulledObject result = null;
        
        if (m_pull.ContainsKey(name))
        {
            List<PulledObject> lpo = m_pull[name];
            foreach (PulledObject po in lpo)
            {
                if (!po.IsActive)
                {
                    result = po;
                    break;
                }
            }
        }
        
        return result;
    }
}
