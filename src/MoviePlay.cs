/*
 * Starts the assigned movie texture playing once, when the object starts.
 */
using UnityEngine;

public class MoviePlay : MonoBehaviour {

	public MovieTexture movie;

	// Use this for initialization
	void Start () {
		movie.Play ();
	}
	
	// Update is called once per frame
	void Update () {

	}
}
