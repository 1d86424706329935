/*
 * Shows or hides boss targets as DetectionControl reports them. Every handler funnels into
 * BossHandler: start and stay events show the target, and end events hide it. Correct-boss
 * handlers always pass isKilled as false, so their cross stays hidden, while wrong-boss handlers
 * pass isKilled through.
 */
using UnityEngine;

public class WorldAppearControl : MonoBehaviour
{
    [SerializeField]
    private DetectionControl detectionControl = null;

    [SerializeField]
    private GameObject crossBoss1 = null;

    [SerializeField]
    private GameObject crossBoss2 = null;

    [SerializeField]
    private GameObject crossBoss3 = null;

    [SerializeField]
    private GameObject crossBoss4 = null;

    private void OnEnable()
    {
        // Handlers are added here and the same six are removed in OnDisable, so events reach this
        // component only while it is enabled.
        detectionControl.OnStartDetectionCorrectBoss += OnDetectionStart_CorrectBoss;
        detectionControl.OnDetectingCorrectBoss += OnDetectionStay_CorrectBoss;
        detectionControl.OnEndDetectionCorrectBoss += OnDetectionEnd_CorrectBoss;

        detectionControl.OnStartDetectionWrongBoss += OnDetectionStart_WrongBoss;
        detectionControl.OnDetectingWrongBoss += OnDetectionStay_WrongBoss;
        detectionControl.OnEndDetectionWrongBoss += OnDetectionEnd_WrongBoss;
    }

    private void OnDisable()
    {
        detectionControl.OnStartDetectionCorrectBoss -= OnDetectionStart_CorrectBoss;
        detectionControl.OnDetectingCorrectBoss -= OnDetectionStay_CorrectBoss;
        detectionControl.OnEndDetectionCorrectBoss -= OnDetectionEnd_CorrectBoss;

        detectionControl.OnStartDetectionWrongBoss -= OnDetectionStart_WrongBoss;
        detectionControl.OnDetectingWrongBoss -= OnDetectionStay_WrongBoss;
        detectionControl.OnEndDetectionWrongBoss -= OnDetectionEnd_WrongBoss;
    }

    //******************************** CORRECT BOSS **************************8
    private void OnDetectionStart_CorrectBoss(Transform target, StageType bossStage)
    {
        // Correct boss: children shown, cross hidden.
        BossHandler(target, bossStage, false, true, true);
    }

    private void OnDetectionStay_CorrectBoss(Transform target, StageType bossStage)
    {
        BossHandler(target, bossStage, false, true, true);
    }

    private void OnDetectionEnd_CorrectBoss(Transform target, StageType bossStage)
    {
        BossHandler(target, bossStage, false, true, false);
    }

    //******************************* WRONG BOSS ********************************
    private void OnDetectionStart_WrongBoss(Transform target, bool isKilled, StageType bossStage)
    {
        // Wrong boss: children hidden, cross follows isKilled.
        BossHandler(target, bossStage, isKilled, false, true);
    }

    private void OnDetectionStay_WrongBoss(Transform target, bool isKilled, StageType bossStage)
    {
        BossHandler(target, bossStage, isKilled, false, true);
    }

    private void OnDetectionEnd_WrongBoss(Transform target, bool isKilled, StageType bossStage)
    {
        BossHandler(target, bossStage, isKilled, false, false);
    }

    //*****************************************************************************
    private void BossHandler(Transform target, StageType bindingStage, bool isKilled, bool isBossCorrect, bool willAppear)
    {
        if (!willAppear)
        {
            if (target.gameObject.activeInHierarchy)
            {
                target.gameObject.SetActive(false);
            }
        }
        else
        {
            target.gameObject.SetActive(true);
            //now handling all the child objects
            for (int i = 0; i < target.childCount; i++)
            {
                // Children already in the wanted state are left alone, which avoids repeated
                // SetActive calls from stay events.
                if (target.GetChild(i).gameObject.activeInHierarchy != isBossCorrect)
                {
                    target.GetChild(i).gameObject.SetActive(isBossCorrect);
                }
            }

            GameObject cross = null;
            //handle mission complete image, showing it over killed boss
            if (bindingStage == StageType.Boss1)
            {
                cross = crossBoss1;
            }
            else if (bindingStage == StageType.Boss2)
            {
                cross = crossBoss2;
            }
            else if (bindingStage == StageType.Boss3)
            {
                cross = crossBoss3;
            }
            else
            {
                // Any stage other than Boss1, Boss2 or Boss3 falls through to crossBoss4.
                cross = crossBoss4;
            }

            // Example: a wrong Boss2 target with isKilled true activates crossBoss2, while a
            // correct Boss2 target hides it.
            if (cross.activeInHierarchy != isKilled)
            {
                cross.SetActive(isKilled);
            }
        }
    }
}
