/*
 * Fills the arena at start. Every child zone of the SpawnZones object that has no item gets a
 * stationary item from ItemUtils, and whatever the zone then holds is recorded in itemList. The
 * tutorial variant first creates one required item for each ritual base index, then fills every
 * zone that is still unoccupied.
 */
using UnityEngine;
using System.Collections.Generic;
using EvbeNia;

public class SpawnItems : MonoBehaviour
{
    private GameObject spawnZones;
    [SerializeField]
    private bool oneOfEach;
    public List<GameObject> itemList;

    void Start()
    {
        itemList = new List<GameObject>();
        spawnZones = GameObject.Find("SpawnZones");
        if (oneOfEach)
            PopulateTutorialZones();
        else
            PopulateZones();
    }

    private void PopulateZones()
    {
        for (int i = 0; i < spawnZones.transform.childCount; ++i)
        {
            SpawnZone zone = spawnZones.transform.GetChild(i).GetComponent<SpawnZone>();
            // Zones that already hold an item are skipped, so running this again never stacks two
            // items in one zone.
            if (zone.ZoneItem == null)
            {
                // item = new item prefab
                ItemUtils.InitialiseItemAlgorithm(zone, ItemState.Stationary);
                itemList.Add(zone.ZoneItem);
            }
        }
    }

    // initialise at least one of each item (for training), then
    // go through remaining zones and populate (randomly)
    private void PopulateTutorialZones()
    {
        // initialise the required proximal item to every base
        for (int i = 0; i < ItemUtils.RitualBases.Count; ++i)
        {
            ItemUtils.InitialiseRequiredProximalItem(i);
        }

        foreach (SpawnZone zone in ItemUtils.SpawnZones)
        {
            if (!zone.Occupied)
            {
                ItemUtils.InitialiseItemAlgorithm(zone, ItemState.Stationary);
            }
        }
    }

    public bool OneOfEach
    {
        get { return oneOfEach; }
    }
}
