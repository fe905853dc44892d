/*
 * Spins the object about its z axis at speed degrees per second, scaled by frame time.
 */
using UnityEngine;

public class RotatePointParticles : MonoBehaviour {

    public float speed;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        transform.Rotate(new Vector3(0, 0, speed * Time.deltaTime));
	}
}
