/*
 * Clamps the object's height from below at WaterHeight every frame, leaving x and z untouched.
 */
using UnityEngine;

public class WaterFloat : MonoBehaviour
{
    public float WaterHeight = 15.5f;


	void Start ()
    {
		
	}

    void Update()
    {
        if (transform.position.y < WaterHeight)
        {
            transform.position = new Vector3(transform.position.x, WaterHeight, transform.position.z);
        }
    }
}
