/*
 * Holds the run's shared state. The stage and both health values are static, so they survive scene
 * loads, while instance, the UI bars and the pause and game-over flags belong to the copy in the
 * loaded scene. Awake publishes that copy as instance and draws the bars from the statics.
 * DamagePlayer ends the game at zero health, and DamageBoss at zero calls FinishBoss, which
 * advances currentStage and loads the next intro or the congratulations scene. Bars show health
 * out of 100.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public bool isGameOver;

    //current boss
    public static StageType currentStage = StageType.Boss1;
    
    public float bossHealthST;//shadow for display
    public float playerHealthST;//shadow for display
    public static float bossHealth;//static
    public static float playerHealth;//static
    public static float playerHealthInit;

    [SerializeField]
    private GameObject gameOverObject;

    [SerializeField]
    private Image playerBar;//healthbar
    [SerializeField]
    private Image bossBar;//healthbar

    [SerializeField]
    private string congratulationScene = "congratulations";
    [SerializeField]
    private string firstBossIntroScene = "first_intro";
    [SerializeField]
    private string secondBossIntroScene = "second_intro";
    [SerializeField]
    private string thirdBossIntroScene = "third_intro";
    [SerializeField]
    private string forthBossIntroScene = "forth_intro";

    [SerializeField]
    private string mainMenuScene = "mainmenu";

    public bool isGamePaused;

    //====================================================
    //none mono build in methods

    private void Awake()
    {
        instance = this;

        playerBar.fillAmount = Mathf.Clamp(playerHealth, 0, 100) / 100.0f;
        bossBar.fillAmount = Mathf.Clamp(bossHealth, 0, 100) / 100.0f;

        gameOverObject.SetActive(false);
        isGameOver = false;

        isGamePaused = false;
    }

    public void UpdateLifeBars()
    {        
        playerBar.fillAmount = Mathf.Clamp(playerHealth, 0, 100) / 100.0f;
        bossBar.fillAmount = Mathf.Clamp(bossHealth, 0, 100) / 100.0f;
    }

    //====================================================
    //mono build in methods

    // Use this for initialization
    void Start()
    {
        bossHealthST = bossHealth;
        playerHealthST = playerHealth;
        // Captured again on every scene start, so Retry restores the health the player had when
        // this scene opened.
        playerHealthInit = playerHealth;
    }

    // Update is called once per frame
    void Update()
    {
        bossHealthST = bossHealth;
        playerHealthST = playerHealth;
    }

    public void RaiseHealth(float raiseAmount)
    {
        playerHealth += raiseAmount;

        playerHealth = Mathf.Clamp(playerHealth, 0, 100);
    }

    /// <summary>
    /// Losing focus or pausing only sets isGamePaused and leaves Time.timeScale as it is, so only
    /// the per-frame checks in the bullets and DetectionControl stop.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        isGamePaused = !hasFocus;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        isGamePaused = pauseStatus;
    }

    //====================================================
    //specific methods

    public void FinishBoss()
    {
        var stageInt = (int)currentStage;

        // The last boss returns straight away and leaves bossHealth at zero.
        if(currentStage == StageType.Boss4)
        {
            //this is the last boss
            SceneManager.LoadScene(congratulationScene);
            return;
        }
        else
        {
            // Adds one to the enum value; any result other than Boss2 or Boss3 loads the fourth
            // intro.
            stageInt++;

            currentStage = (StageType)stageInt;

            if(currentStage == StageType.Boss2)
            {
                SceneManager.LoadScene(secondBossIntroScene);
            }
            else if(currentStage == StageType.Boss3)
            {
                SceneManager.LoadScene(thirdBossIntroScene);
            }
            else
            {
                SceneManager.LoadScene(forthBossIntroScene);
            }
        }

        // SceneManager.LoadScene completes in a later frame, so this line still runs and the next
        // boss starts at 100.
        bossHealth = 100;
    }
    
    public void DamagePlayer(float damageAmount)
    {
        playerHealth -= damageAmount;

        if(playerHealth <= 0)
        {
            playerHealth = 0;

            gameOverObject.SetActive(true);
            isGameOver = true;

            Debug.LogWarning("game is over!");
        }

        // With 40 health, 15 damage leaves 25 and a bar of 0.25; at or below zero the bar empties
        // and the game-over object shows.
        playerBar.fillAmount = playerHealth / 100.0f;
    }

    public void DamageBoss(float damageAmount)
    {
        bossHealth -= damageAmount;

        if (bossHealth <= 0)
        {
            bossHealth = 0;

            FinishBoss();
        }

        // At 5 health, 10 damage drops it to 0, FinishBoss resets it to 100, and the bar shows
        // full.
        bossBar.fillAmount = bossHealth / 100.0f;
    }

    public void Retry()
    {
        isGameOver = false;

        // Restoring both healths before reloading matters because static health would otherwise
        // keep its value: 0 for the player after a loss, and whatever damage the boss had taken.
        playerHealth = playerHealthInit;
        bossHealth = 100;

        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void Quit()
    {
        SceneManager.LoadScene(mainMenuScene);
    }
}
