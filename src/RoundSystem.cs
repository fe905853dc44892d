/*
 * Persists across scene loads and moves play through the scenes array in order. Before each load
 * it adds the finished round's scores to running totals. After the load it finds the new GameState
 * and the index of the scene that is now loaded. Going back to menuScene destroys it, so a new run
 * starts with fresh totals.
 */
using EvbeNia;
using EvbeNia.SyrovanAudio;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XInputDotNetPure;

public class RoundSystem : MonoBehaviour
{
    [SerializeField]
    private string[] scenes;
    [SerializeField]
    private string currentScene;
    private int currentIndex;
    [SerializeField]
    private GameState gameState;

    //store scores between levels
    [SerializeField]
    private int[] totalScores = new int[4];

    private void Awake()
    {
        gameState = FindObjectOfType<GameState>();
        // Survives scene changes so that totalScores and currentIndex carry over between rounds.
        DontDestroyOnLoad(gameObject);
        OnNewSceneLoaded();
    }
    void Update()
    {
        if (Application.loadedLevelName == "menuScene")
        {
            Destroy(gameObject);
        }

        if (Input.GetKeyDown(KeyCode.L) && Debug.isDebugBuild)
        {
            ItemUtils.Nullify();
            NextScene();
        }
    }

    private void OnNewSceneLoaded()
    {
        //update gameState variable
        gameState = FindObjectOfType<GameState>();

        //check whether the scenes in the build match the entered scene names, and update the current scene name/index accordingly
        for (int i = 0; i < scenes.Length; ++i)
        {
            // If the loaded scene is not in the array, the index and name from the last match are
            // kept.
            if (scenes[i] == Application.loadedLevelName)
            {
                currentScene = scenes[i];
                currentIndex = i;
                break;
            }
        }
    }

    public void NextScene()
    {
        // Audio events are stopped before the load starts, and scores are stored while the old
        // GameState still exists.
        AudioUtils.StopAllEvents();

        //store data for next level
        StoreScores();

        //tell the game to load the next scene, while WaitForLevelToLoad deals with the post-load actions
        Application.LoadLevelAsync(scenes[currentIndex + 1]);
        StartCoroutine(WaitForLevelToLoad());
    }

    private void StoreScores()
    {
        if (gameState != null)
        {
            //add up all player scores throughout levels
            if (currentIndex == 0)
            {
                // The first round replaces the totals with a copy of its own scores. Later rounds
                // add to them, so rounds of 300 and 200 give a total of 500.
                totalScores = gameState.Scores.ToArray();
            }
            else
            {
                for (int i = 0; i < totalScores.Length; ++i)
                {
                    totalScores[i] += gameState.Scores[i];
                }
            }
        }
    }

    IEnumerator WaitForLevelToLoad()
    {
        bool levelLoaded = false;
        while (!levelLoaded)
        {
            // Checks the loaded scene's name at each end of frame until it matches the target.
            // Only then does it refresh the references to the new scene.
            if (Application.loadedLevelName != scenes[currentIndex + 1])
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                OnNewSceneLoaded();
                levelLoaded = true;
            }
        }
    }

    private void DisplayScores()
    {
        if (GameObject.Find("Scores") != null)
        {
            GameObject scoreUI = GameObject.Find("Scores");
            for (int i = 0; i < scoreUI.transform.childCount; ++i)
            {
                Text myText = scoreUI.transform.GetChild(i).GetComponent<Text>();
                // Each Text child i shows the name at index i and the total at index i.
                myText.text = SyrovanNames.Names[i] + "   :     " + totalScores[i].ToString();
            }
        }
    }

    public int[] TotalScores
    {
        // Returns the array itself, so callers see later additions.
        get { return totalScores; }
    }
}
