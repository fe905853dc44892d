/*
 * Spawns one mist object as a child of this object, choosing the prefab by the owning ritual
 * base's player number. Update calls Initialise every frame until one call finishes without
 * throwing. The spawn therefore waits until the parent base and its player ID are ready.
 */
using System;
using UnityEngine;

public class BaseMist : MonoBehaviour {

    // ------------ Variables ------------ //

    public GameObject[] mistPrefabs;

    public GameObject mistPrefab;

    private bool initialised;

    // ------------ Components ------------ //

    private RitualBase ritualBase;

    // ------------ Core Methods ------------ //

    void Start()
    {
        
    }

    void Update()
    {
        if(!initialised)
        {
            try
            {
                Initialise();
            }
            catch (Exception)
            {}
        }
    }

    // ------------ Other Methods ------------ //

    public void Initialise()
    {
        ritualBase = GetComponentInParent<RitualBase>();

        // The player number indexes mistPrefabs directly, so the array needs an entry for every
        // player number in use.
        mistPrefab = mistPrefabs[ritualBase.PlayerID.Number];

        GameObject mist = Instantiate(mistPrefab, Vector3.zero, mistPrefab.transform.rotation) as GameObject;

        mist.name = "Mist";

        mist.transform.parent = transform;

        // The prefab's own world position is reused as the local offset from this object.
        mist.transform.localPosition = mistPrefab.transform.position;

        initialised = true;
    }

    public void ColourMist()
    {
    }
}
