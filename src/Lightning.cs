/*
 * Moves all child particle systems onto the ForegroundUI sorting layer at Start and plays them
 * together when PlayLightningAnim is called.
 */
using UnityEngine;

public class Lightning : MonoBehaviour {

    ParticleSystem[] pSystems;

	// Use this for initialization
	void Start () {
        pSystems = GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem pSystem in pSystems)
        {
            // The name must match a sorting layer defined in the project.
            pSystem.GetComponent<Renderer>().sortingLayerName = "ForegroundUI";
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void PlayLightningAnim()
    {
        foreach (ParticleSystem pSystem in pSystems)
        {
            pSystem.Play();
        }
    }
}
