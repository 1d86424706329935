/*
 * Main menu setup: Start hides the help panel and resets health values on GameManager, and Play
 * sets the stage to Boss1 and loads the scene named by mainMenuSceneName.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{
    [SerializeField]
    private string mainMenuSceneName = "main";

    [SerializeField]
    private GameObject helpObj = null;

    // Use this for initialization
    private void Start()
    {
        helpObj.SetActive(false);

        //reset all the player status
        GameManager.playerHealth = 100;
        GameManager.playerHealthInit = 100;
        GameManager.bossHealth = 100;
    }

    public void Play()
    {
        GameManager.currentStage = StageType.Boss1;
        SceneManager.LoadScene(mainMenuSceneName);
    }
}
