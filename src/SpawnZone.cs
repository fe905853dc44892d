/*
 * Marks a place where an item can lie. It keeps an occupied flag and the item it holds, both set
 * from outside. Its own sprite is hidden on Awake. In the lobby it creates a button prompt 0.75
 * units above the zone, shown only while the zone is occupied. Awake needs a GameState in the
 * scene.
 */
using UnityEngine;

public class SpawnZone : MonoBehaviour
{
    protected bool occupied;
    protected GameObject zoneItem;
    protected SpriteRenderer myRenderer;
    private GameObject buttonPrompt;

    private void Awake()
    {
        myRenderer = GetComponent<SpriteRenderer>();
        myRenderer.sprite = null;
        if (FindObjectOfType<GameState>().InLobby)
        {
            buttonPrompt = Instantiate(EvbeNia.Utilities.UIPrefabs.buttonPromptPrefab, transform.position, Quaternion.Euler(Vector3.zero)) as GameObject;
            // The prompt has no parent, so this local position is its world position.
            buttonPrompt.transform.localPosition = new Vector3(transform.position.x, transform.position.y + 0.75f, transform.position.z);
        }
    }

    void Update()
    {
        if (buttonPrompt != null)
        {
            // Checked every frame, so the prompt follows the Occupied flag that other code sets.
            if (occupied)
            {
                buttonPrompt.GetComponent<SpriteRenderer>().enabled = true;
            }
            else { buttonPrompt.GetComponent<SpriteRenderer>().enabled = false; }
        }
    }

    public bool Occupied
    {
        get { return occupied; }
        set { occupied = value; }
    }

    public GameObject ZoneItem
    {
        get { return zoneItem; }
        set { zoneItem = value; }
    }
}
