/*
 * Flies a score point to a target with a sine wobble, then bursts and destroys itself. Each frame
 * Update adds the wobble to the position, then moves the point toward the target at 12 units per
 * second. Within 0.25 units, the trail and first particle system are hidden, the second system
 * bursts and an impact sound plays; the object is destroyed half a second later. Unless
 * MultipleBursts is set, a looping ambience plays during flight and the score bar is updated on
 * impact. Start reads multipleBursts, so the spawner must set it before Start runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using FMOD;

public class PointsUI : MonoBehaviour {


    ParticleSystem[] pSystems;
    TrailRenderer trail;

    [SerializeField]
    Vector3 target;

    bool targetReached;

    float speed = 12;
    float horiSpeed = 7;
    float vertiSpeed;

    float offset = 0;

    bool horizontalWave = false;

    bool multipleBursts = false;

    ScoreUI scoreUI;


    [FMODUnity.EventRef]
    public string ambienceAud;
    [FMODUnity.EventRef]
    public string impactAud;



    FMOD.Studio.EventInstance ambienceEvent;



    void Start () {


        scoreUI = FindObjectOfType<ScoreUI>();

        // A random phase of up to 0.4 keeps points spawned together from wobbling in step.
        this.offset = Random.Range(0, 0.4F);

        pSystems = GetComponentsInChildren<ParticleSystem>();
        trail = GetComponentInChildren<TrailRenderer>();

        foreach (ParticleSystem pSystem in pSystems)
        {
            pSystem.GetComponent<Renderer>().sortingLayerName = "ForegroundUI";
        }

        trail.sortingLayerName = "ForegroundUI";
        trail.sortingOrder = 7;


        if (!multipleBursts)
        {
            ambienceEvent = RuntimeManager.CreateInstance(ambienceAud);
            ambienceEvent.start();
        }

    }
	
	// Update is called once per frame
	void Update () {

        ParticleMovement();

        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);

        // Distance is measured in x and y only; targetReached makes the burst and its coroutine
        // start only once.
        if ((Vector2.Distance(transform.position, target) < 0.25F  ) && !targetReached)
        {
            trail.gameObject.SetActive(false);
            targetReached = true;
            // At least two child particle systems are needed: the first is the flight effect, the
            // second the impact burst.
            pSystems[0].gameObject.SetActive(false);
            pSystems[1].Play();
            StartCoroutine(DestroyBurst());

        }



	}

    void ParticleMovement()
    {
        //x0, y = A * sin( t * 2𝛑 * f) 

        Vector3 newPos = transform.position;


        // Unscaled real time drives the wobble phase.
        float time = Time.realtimeSinceStartup + this.offset;

        if (horizontalWave)
        {
            // Up to a quarter unit sideways, or a sixth of a unit vertically below, is added onto
            // the current position each frame. horiSpeed 7 gives a period of about 0.9 s.
            newPos.x += Mathf.Sin(time * horiSpeed) / 4;
        }
        else
        {
            newPos.y += Mathf.Sin(time * horiSpeed) / 6;
        }

        transform.position = newPos;

    }

    IEnumerator DestroyBurst()
    {

        if (!multipleBursts)
        {
            ambienceEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }

        RuntimeManager.PlayOneShot(impactAud);

        if (!multipleBursts)
        {
            scoreUI.AlterScoreBar();
        }

        yield return new WaitForSeconds(0.5F);

        Destroy(this.gameObject);

    }

    void OnDestroy()
    {
        // A point destroyed in flight stops its ambience here; either way the instance is freed.
        ambienceEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        ambienceEvent.release();
    }

    public Vector3 Target
    {
        get { return target; }
        set { target = value; }
    }

    public bool HorizontalWave
    {
        get { return horizontalWave; }
        set { horizontalWave = value; }
    }

    public bool MultipleBursts
    {
        set { multipleBursts = value; }
    }
}
