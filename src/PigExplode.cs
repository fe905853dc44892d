/*
 * Detaches itself from its parent and plays all child particle systems at once. It destroys its
 * own game object on the first frame in which none of them is still playing.
 */
using UnityEngine;

public class PigExplode : MonoBehaviour {

    ParticleSystem[] pSystems;

    bool explosionPlaying;

    void Awake()
    {
        pSystems = GetComponentsInChildren<ParticleSystem>();

        // Unparenting keeps world position, and the effect survives if the former parent is
        // destroyed.
        transform.parent = null;

        foreach (ParticleSystem pSystem in pSystems)
        {
            pSystem.Play();
        }
    }

	// Update is called once per frame
	void Update () {
        
        foreach(ParticleSystem pSystem in pSystems)
        {
            // One playing system is enough to keep the object alive; break skips the rest.
            if (pSystem.isPlaying)
            {
                explosionPlaying = true;
                break;

            }
            else
            {
                explosionPlaying = false;
            }
        }

        if (!explosionPlaying)
        {
            Destroy(this.gameObject);
        }
	}
}
