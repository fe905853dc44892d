/*
 * Drives the main menu: it starts the soundtrack, plays highlight and select sounds, and loads
 * scenes behind a fade and a loading animation. The two wrapper methods set the static tutorial
 * flag, then run LoadScene, which waits for SceneFade before starting the asynchronous load. The
 * remaining public methods show, hide or toggle UI panels, set a fullscreen resolution, quit, and
 * destroy the round system object. OnDestroy stops and frees the soundtrack.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using EvbeNia;
using EvbeNia.SyrovanAudio;

public class Menu : MonoBehaviour
{

	/// <summary>
	/// Scene index recorded by LoadWithTutorial so that SkipTutorial knows which scene to load.
	/// </summary>
	int loadingScene;

	// ---------------- Components ------------ //

	private GameObject loadingAnim;

	// ---------------- Audio Variables ------------ //
	[FMODUnity.EventRefAttribute]
	public string highlightAud;
	[FMODUnity.EventRefAttribute]
	public string selectAud;
	[FMODUnity.EventRefAttribute]
	public string menuSoundtrackAud;
	private FMOD.Studio.EventInstance menuSoundtrackEvent;

    #region Variables ----------------

    // ------------ Inspector Variables ------------ //
    // ===================================
    public KeyCode start_Button;

    [SerializeField]
    private GameObject tutorial;

    [SerializeField]
    private bool playMusic = true;

    [SerializeField]
    private Sprite[] tutorialSprites;

    // ------------ Non-Inspector Variables ------------ //
    // ================================================

    public bool InMenu;

    #endregion

    #region Unity Methods -------------------

    void Awake()
	{
		// Runs in Awake so the audio setup exists before Start creates the soundtrack instance.
		AudioUtils.Init();
	}

	void Start()
    {
        InMenu = true;
		
		menuSoundtrackEvent = FMODUnity.RuntimeManager.CreateInstance(menuSoundtrackAud);
				
		if(playMusic)
			menuSoundtrackEvent.start();

		loadingAnim = GameObject.Find ("LoadingAnim");

		// The loading animation stays hidden until LoadScene shows it.
		if(loadingAnim != null)
			loadingAnim.SetActive (false);
    }
    #endregion

    #region Custom Methods ------------------

	public void Highlighted()
	{
		FMODUnity.RuntimeManager.PlayOneShot(highlightAud);
	}

    public void Selected()
    {
        FMODUnity.RuntimeManager.PlayOneShot(selectAud);
    }

    public void LoadSceneWrapperTutorial(int sceneNumber)
    {
        UseTutorial.withTutorial = true;

        StartCoroutine(LoadScene(sceneNumber));
    }

    public void LoadSceneWrapper(int sceneNumber)
    {
        UseTutorial.withTutorial = false;

        StartCoroutine(LoadScene(sceneNumber));
    }

    public IEnumerator LoadScene(int sceneNumber)
    {
        // Relies on a "LoadingAnim" object having been found in Start.
        loadingAnim.SetActive (true);
        AudioUtils.StopInverseIgnoreBus();
        InMenu = false;
        ItemUtils.Nullify();

        SceneFade.BeginFade(1, .65f);
        
        // Waits a frame so the fade has begun before FadeComplete is polled.
        yield return new WaitForEndOfFrame();

        int failsafe = 0;
        // Polls every 0.2 s and gives up after 100 more polls, about 20 s, then loads the scene
        // even if the fade never reports done.
        while (!SceneFade.FadeComplete)
        {
           failsafe++;
            if (failsafe > 100)
            {
                break;
            }
            yield return new WaitForSeconds(.2f);
        }
        
        // The level is loaded by build index.
        Application.LoadLevelAsync(sceneNumber);
    }

    /// <summary>
    /// Shows each tutorial page in turn, then loads the scene.
    /// </summary>
    private IEnumerator LoadWithTutorial(int sceneNumber)
    {
        //Load in tutorial
        loadingScene = sceneNumber;

        tutorial.SetActive(true);

        Image tutorialImage = tutorial.GetComponent<Image>();

        // Each page stays up for 4 seconds, so three pages take 12 s before the scene loads.
        for (int page = 0; page < tutorialSprites.Length; page++)
        {
            tutorialImage.sprite = tutorialSprites[page];

            yield return new WaitForSeconds(4);
        }
        
        Application.LoadLevel(sceneNumber);
    }

    public void SkipTutorial()
    {
        StopCoroutine(LoadWithTutorial(loadingScene));

        Application.LoadLevel(loadingScene);
    }

	public void CloseGame()
	{
		Application.Quit ();
	}

	void OnDestroy()
	{
		menuSoundtrackEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		menuSoundtrackEvent.release();
	}

    /// <summary>
    /// Uses activeInHierarchy, so a panel hidden by an inactive parent counts as off and gets
    /// activated.
    /// </summary>
    public void ToggleUIDisplay(GameObject uiDisplay)
    {
        uiDisplay.SetActive(!uiDisplay.activeInHierarchy);
    }

    public void ShowUIDisplay(GameObject uiDisplay)
    {
        uiDisplay.SetActive(true);
    }

    public void HideUIDisplay(GameObject uiDisplay)
    {
        uiDisplay.SetActive(false);
    }

    public void SetResolution(int width, int height)
    {
        // The resolution is always set fullscreen.
        Screen.SetResolution(width, height, true);
    }

    public void DestroyRoundSystem()
    {
        // The object is found by name.
        Destroy(GameObject.Find("RoundSystem"));
    }

    #endregion
}
