using UnityEngine;

//Base class to use by any Unity Object that wants to take advantage of the
//Object Pool optimization facility.

public class PulledObject : MonoBehaviour
{
    public int numCopies;
    
    public Component userComponent;
    
    /// <summary>
    /// Uses activeSelf, so an object under an inactive parent still counts as in use.
    /// </summary>
    public virtual bool IsActive
    {
        get
        {
			if (gameObject.activeSelf)
			{
				return true;
			}
            return false;
        }
    }
    
    public virtual void SetActive(bool state)
    {
        if (state)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
