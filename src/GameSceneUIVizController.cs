/*
 * Shows and hides the game-scene UI in response to DetectionControl's six events. The correct-boss
 * path shows both life bars and that stage's boss panel, and shows the instruction only during the
 * first correctBossInstructionShowTime seconds of tracking. The wrong-boss path hides all of those
 * and shows the killed or not-yet panel according to isKilled. Start, Stay and End of each kind
 * share one handler and differ only in the exit flag. Because DetectionControl walks every target
 * each frame, when targets of both kinds are tracked, the one later in its list decides the shared
 * panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSceneUIVizController : MonoBehaviour
{
    [SerializeField]
    private DetectionControl detectionControl;

    [SerializeField]
    private GameObject boss1UI;
    [SerializeField]
    private GameObject boss2UI;
    [SerializeField]
    private GameObject boss3UI;
    [SerializeField]
    private GameObject boss4UI;

    [SerializeField]
    private GameObject killedBossUI;
    [SerializeField]
    private GameObject notYetBossUI;

    [SerializeField]
    private GameObject correctBossInstruction;

    [SerializeField]
    private GameObject bossLifebar;

    [SerializeField]
    private GameObject playerLifebar;

    /// <summary>
    /// Seconds the correct boss has been tracked; any correct-boss exit or any wrong-boss event
    /// resets it to zero, so the instruction shows again after either.
    /// </summary>
    float correctBossInstructionTimer;

    [SerializeField]
    float correctBossInstructionShowTime = 2.5f;

    // Use this for initialization
    void Start()
    {
        //disable all ui
        boss1UI.SetActive(false);
        boss2UI.SetActive(false);
        boss3UI.SetActive(false);
        boss4UI.SetActive(false);

        killedBossUI.SetActive(false);
        notYetBossUI.SetActive(false);

        correctBossInstruction.SetActive(false);

        bossLifebar.gameObject.SetActive(false);
        playerLifebar.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        detectionControl.OnStartDetectionWrongBoss += WrongBoss_Start;
        detectionControl.OnDetectingWrongBoss += WrongBoss_Stay;
        detectionControl.OnEndDetectionWrongBoss += WrongBoss_End;
        
        detectionControl.OnStartDetectionCorrectBoss += CorrectBoss_Start;
        detectionControl.OnDetectingCorrectBoss += CorrectBoss_Stay;
        detectionControl.OnEndDetectionCorrectBoss += CorrectBoss_End;
    }

    private void OnDisable()
    {
        detectionControl.OnStartDetectionWrongBoss -= WrongBoss_Start;
        detectionControl.OnDetectingWrongBoss -= WrongBoss_Stay;
        detectionControl.OnEndDetectionWrongBoss -= WrongBoss_End;
        
        detectionControl.OnStartDetectionCorrectBoss -= CorrectBoss_Start;
        detectionControl.OnDetectingCorrectBoss -= CorrectBoss_Stay;
        detectionControl.OnEndDetectionCorrectBoss -= CorrectBoss_End;
    }

    private void WrongBoss_Start(Transform target, bool isKilled, StageType stage)
    {
        WrongBossUIHandler(isKilled, stage, false);
    }
    private void WrongBoss_Stay(Transform target, bool isKilled, StageType stage)
    {
        WrongBossUIHandler(isKilled, stage, false);
    }
    private void WrongBoss_End(Transform target, bool isKilled, StageType stage)
    {
        WrongBossUIHandler(isKilled, stage, true);
    }

    private void CorrectBoss_Start(Transform target, StageType stage)
    {
        CorrectBossHandler(stage, false);
    }
    private void CorrectBoss_Stay(Transform target, StageType stage)
    {
        CorrectBossHandler(stage, false);
    }
    private void CorrectBoss_End(Transform target, StageType stage)
    {
        CorrectBossHandler(stage, true);
    }

    /// <summary>
    /// Any stage other than Boss1, Boss2 or Boss3 maps to boss4UI.
    /// </summary>
    private GameObject GetUI_ForStage(StageType stage)
    {
        if (stage == StageType.Boss1)
        {
            return this.boss1UI;
        }
        else if (stage == StageType.Boss2)
        {
            return this.boss2UI;
        }
        else if (stage == StageType.Boss3)
        {
            return this.boss3UI;
        }
        else
        {
            return this.boss4UI;
        }
    }

    /// <summary>
    /// The life bars are turned on even on exit, so they stay visible after the correct boss is
    /// lost.
    /// </summary>
    private void CorrectBossHandler(StageType stage, bool exit)
    {
        if (exit)
        {
            correctBossInstructionTimer = 0;
        }

        bossLifebar.gameObject.SetActive(true);
        playerLifebar.gameObject.SetActive(true);

        var curUI = GetUI_ForStage(stage);

        if (exit)
        {
            if (curUI.activeInHierarchy)
            {
                curUI.SetActive(false);
            }

            if (correctBossInstruction.activeInHierarchy)
            {
                correctBossInstruction.SetActive(false);
            }
        }
        else
        {
            if (!curUI.activeInHierarchy)
            {
                curUI.SetActive(true);
            }

            // Start and Stay both fire on the first tracked frame, so that frame's time is added
            // twice; with the default 2.5, the instruction hides once more than 2.5 seconds have
            // built up.
            correctBossInstructionTimer += Time.deltaTime;

            if (correctBossInstructionTimer > correctBossInstructionShowTime)
            {
                if (correctBossInstruction.activeInHierarchy)
                {
                    correctBossInstruction.SetActive(false);
                }
            }
            else
            {
                if (!correctBossInstruction.activeInHierarchy)
                {
                    correctBossInstruction.SetActive(true);
                }
            }
        }
        
        // Both paths clear the killed and not-yet panels, so a correct-boss frame removes any
        // wrong-boss message.
        if (killedBossUI.activeInHierarchy)
        {
            killedBossUI.SetActive(false);
        }
        if (notYetBossUI.activeInHierarchy)
        {
            notYetBossUI.SetActive(false);
        }
    }

    private void WrongBossUIHandler(bool isKilled, StageType stage, bool exit)
    {
        correctBossInstructionTimer = 0;

        // The life bars are hidden whenever a wrong boss starts, stays or is lost.
        bossLifebar.gameObject.SetActive(false);
        playerLifebar.gameObject.SetActive(false);

        if (correctBossInstruction.activeInHierarchy)
        {
            correctBossInstruction.SetActive(false);
        }

        // The panel looked up is the one for the wrong target's stage, not the current stage.
        var curUI = GetUI_ForStage(stage);

        if (curUI.activeInHierarchy)
        {
            curUI.SetActive(false);
        }

        // On exit both messages are hidden; otherwise exactly one of killed or not-yet is shown.
        if (exit)
        {
            if (killedBossUI.activeInHierarchy)
            {
                killedBossUI.SetActive(false);
            }

            if (notYetBossUI.activeInHierarchy)
            {
                notYetBossUI.SetActive(false);
            }
        }
        else if (isKilled)
        {
            if (!killedBossUI.activeInHierarchy)
            {
                killedBossUI.SetActive(true);
            }

            if (notYetBossUI.activeInHierarchy)
            {
                notYetBossUI.SetActive(false);
            }

        }
        else
        {
            if (killedBossUI.activeInHierarchy)
            {
                killedBossUI.SetActive(false);
            }

            if (!notYetBossUI.activeInHierarchy)
            {
                notYetBossUI.SetActive(true);
            }
        }
    }
}
