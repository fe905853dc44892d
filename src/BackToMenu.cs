/*
 * Wires this object's button so a click advances the round system to its next scene. Update
 * retries every frame until the wiring succeeds.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackToMenu : MonoBehaviour {

    [SerializeField]
    private Button backButton;

    private RoundSystem roundSystem;

    private bool buttonSet;
    

	// Use this for initialization
	void Start () {
        backButton = GetComponent<Button>();

	}
	
	// Update is called once per frame
	void Update () {

        if (!buttonSet)
            SetBackButton();

    }

    void SetBackButton()
    {
        try
        {
            if (FindObjectOfType<RoundSystem>() != null)
            {
                roundSystem = FindObjectOfType<RoundSystem>();
            }
            else
            {
                // Nothing is wired until a round system exists; Update tries again next frame.
                return;
            }
            // The listener reads roundSystem at click time, not when it is added.
            backButton.onClick.AddListener(() =>
            {
                roundSystem.NextScene();
            });
            buttonSet = true;
        }
        catch (System.Exception ex)
        {
            // Any failure is logged and buttonSet stays false, so Update tries again next frame.
            Debug.Log(ex);
            buttonSet = false;
        }
        
    }
}
