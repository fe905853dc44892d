/*
 * Plays an explosion from all child particle systems plus a child light whose intensity then
 * drains by 14 per second. Separately, Fuse starts or stops a fuse effect on the first particle
 * system.
 */
using UnityEngine;

public class Explode : MonoBehaviour {

    ParticleSystem[] pSystems;
    Light explosionLight;

    void Awake()
    {
        pSystems = GetComponentsInChildren<ParticleSystem>();
        explosionLight = GetComponentInChildren<Light>();



    }

	// Update is called once per frame
	void Update () {
        // At 14 per second, an intensity of 7 reaches zero in half a second.
        if(explosionLight.enabled)
        explosionLight.intensity -= 14 * Time.deltaTime;
	}



    public void PlayExplosion()
    {
        foreach (ParticleSystem pSystem in pSystems)
        {
            // Resets the rotation of each system's grandparent, so every particle system must sit
            // two levels below that transform.
            MasterTransfom(pSystem.gameObject).rotation = Quaternion.Euler(Vector3.zero);

            // A system that is already playing is stopped instead of restarted.
            if (pSystem.isPlaying)
            {
                pSystem.Stop();
            }
            else
            {
                pSystem.Play();

            }
           
        }

        explosionLight.enabled = true;

    }

    Transform MasterTransfom(GameObject obj)
    {
        return obj.transform.parent.transform.parent.transform;
    }

    public void Fuse(bool play)
    {
        if(play ==true)
        {
            // The fuse is whichever particle system GetComponentsInChildren returned first.
            pSystems[0].Play();
        }
        else
        {
            pSystems[0].Stop();
        }
    }



}
