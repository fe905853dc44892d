/*
 * Plays a pre-match countdown as soon as the component wakes. It shows countdownSprites entries 2,
 * 1 and 0 for a second each, then entry 3 for 0.8 s, then sets gameStarted and clears the sprite.
 * This needs at least four sprites and a CountDownSprite object in the scene.
 */
using UnityEngine;
using System.Collections;

public class OnGameLoad : MonoBehaviour {

    [HideInInspector]
    public bool gameStarted = false;

    public Sprite[] countdownSprites;

	// Use this for initialization
	void Awake () {
        StartCoroutine(Countdown());
	}
	
    void Start()
    {
        
    }

	IEnumerator Countdown()
    {
        GameObject.Find("CountDownSprite").GetComponent<SpriteRenderer>().sprite = countdownSprites[2];
        yield return new WaitForSeconds(1f);
        GameObject.Find("CountDownSprite").GetComponent<SpriteRenderer>().sprite = countdownSprites[1];
        yield return new WaitForSeconds(1f);
        GameObject.Find("CountDownSprite").GetComponent<SpriteRenderer>().sprite = countdownSprites[0];
        yield return new WaitForSeconds(1f);
        GameObject.Find("CountDownSprite").GetComponent<SpriteRenderer>().sprite = countdownSprites[3];
        yield return new WaitForSeconds(0.8f);
        gameStarted = true;
        GameObject.Find("CountDownSprite").GetComponent<SpriteRenderer>().sprite = null;
    }

	// Update is called once per frame
	void Update () {
	
	}
}
