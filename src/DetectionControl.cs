/*
 * Turns Vuforia image-target tracking into game events. Each unpaused frame it compares every
 * target's status with the one last recorded. It fires a start or end event when a target moves
 * between the tracked group (TRACKED, EXTENDED_TRACKED) and the lost group, and a detecting event
 * on every frame the target is tracked. Each event has a correct-boss form, used when the target's
 * stage equals GameManager.currentStage, and a wrong-boss form that also says whether that boss
 * counts as killed. AIControl, AIStateControl and GameSceneUIVizController act on these events.
 */
using System.Collections.Generic;
using UnityEngine;
using Vuforia;

public class DetectionControl : MonoBehaviour
{
    /// <summary>
    /// Links one image target to its boss object and stage. lastStatus holds the status at the last
    /// reported transition, not the previous frame, so TRACKED to EXTENDED_TRACKED leaves it alone
    /// and a later loss is still caught.
    /// </summary>
    [System.Serializable]
    private class DetectionData
    {
        public Transform target;
        public StageType bindingStage;

        [HideInInspector]
        public TrackableBehaviour.Status lastStatus;

        public ImageTargetBehaviour targetScript;
    }

    [SerializeField]
    private List<DetectionData> allDetectionData;

    [SerializeField]
    private GameManager gameMan;

    // Use this for initialization
    void Start()
    {
        // Seeding lastStatus from the current status means a target already tracked at startup
        // fires no start event; each boss object is also hidden here.
        for (int i = 0; i < allDetectionData.Count; i++)
        {
            //get fiest state from the state of the target
            allDetectionData[i].lastStatus = allDetectionData[i].targetScript.CurrentStatus;

            //disable boss initially
            allDetectionData[i].target.gameObject.SetActive(false);
        }
    }

    public delegate void DetectionFuncCorrectBossFunc(Transform target, StageType stage);

    public event DetectionFuncCorrectBossFunc OnStartDetectionCorrectBoss;
    public event DetectionFuncCorrectBossFunc OnDetectingCorrectBoss;
    public event DetectionFuncCorrectBossFunc OnEndDetectionCorrectBoss;

    public delegate void DetectionWrongBossFunc(Transform target, bool IsKilled, StageType stage);

    public event DetectionWrongBossFunc OnStartDetectionWrongBoss;
    public event DetectionWrongBossFunc OnDetectingWrongBoss;
    public event DetectionWrongBossFunc OnEndDetectionWrongBoss;

    private void Update()
    {
        // While paused or over, nothing is polled and lastStatus is left alone, so a change during
        // the pause is reported as a start or end on the first frame after.
        if (GameManager.instance.isGameOver || GameManager.instance.isGamePaused)
        {
            return;
        }

        //this will check all the bosses situation whether they are detected by the Vuforia camera
        for (int i = 0; i < allDetectionData.Count; i++)
        {
            var boolDetectionStart = false;
            // isKilled is computed for every target but only passed to the wrong-boss events.
            var isKilledParam = IsKilled(GameManager.currentStage, allDetectionData[i].bindingStage);
            var isCorrectBossParam = GameManager.currentStage == allDetectionData[i].bindingStage;
            var targetParam = allDetectionData[i].target;
            var stageParam = allDetectionData[i].bindingStage;

            //if state has changed
            //call the respective start/exit methods according to our need
            if (HasChangedDetection(allDetectionData[i].lastStatus, allDetectionData[i].targetScript.CurrentStatus, ref boolDetectionStart))
            {
                // A target that becomes tracked gets its start event and then, below, its first
                // detecting event in the same frame; an end event is followed by no detecting
                // event.
                if (boolDetectionStart)
                {
                    if (isCorrectBossParam)
                    {
                        if (OnStartDetectionCorrectBoss != null)
                        {
                            OnStartDetectionCorrectBoss(targetParam, stageParam);
                        }
                    }
                    else
                    {
                        if (OnStartDetectionWrongBoss != null)
                        {
                            OnStartDetectionWrongBoss(targetParam, isKilledParam, stageParam);
                        }
                    }
                }
                else
                {
                    if (isCorrectBossParam)
                    {
                        if (OnEndDetectionCorrectBoss != null)
                        {
                            OnEndDetectionCorrectBoss(targetParam, stageParam);
                        }
                    }
                    else
                    {
                        if (OnEndDetectionWrongBoss != null)
                        {
                            OnEndDetectionWrongBoss(targetParam, isKilledParam, stageParam);
                        }
                    }
                }

                //update the last detection status
                //so that it does not enter in each frame
                allDetectionData[i].lastStatus = allDetectionData[i].targetScript.CurrentStatus;
            }

            //if detection is there then we will call the detection methods
            if ((allDetectionData[i].targetScript.CurrentStatus == TrackableBehaviour.Status.TRACKED
                ||
                allDetectionData[i].targetScript.CurrentStatus == TrackableBehaviour.Status.EXTENDED_TRACKED))
            {
                //if correct boss then call right
                //else call wrong
                if (isCorrectBossParam)
                {
                    if (OnDetectingCorrectBoss != null)
                    {
                        OnDetectingCorrectBoss(targetParam, stageParam);
                    }
                }
                else
                {
                    if (OnDetectingWrongBoss != null)
                    {
                        OnDetectingWrongBoss(targetParam, isKilledParam, stageParam);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Compares the enum's integer values: it returns true only when the target's value is lower,
    /// for example current 2 and target 1; a target value of 2 or 3 gives false.
    /// </summary>
    private bool IsKilled(StageType curStage, StageType targetStage)
    {
        var cur = (int)curStage;
        var target = (int)targetStage;

        if (cur > target)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Always writes detectionStart, true only for a lost-to-tracked move, and returns true for
    /// that or for tracked-to-lost. A move inside one group, or a status in neither group, returns
    /// false.
    /// </summary>
    private bool HasChangedDetection(TrackableBehaviour.Status lastState, TrackableBehaviour.Status currentState, ref bool detectionStart)
    {
        var boolEnd = (lastState == TrackableBehaviour.Status.TRACKED
        ||
        lastState == TrackableBehaviour.Status.EXTENDED_TRACKED)
        &&
        (currentState == TrackableBehaviour.Status.LIMITED
        ||
        currentState == TrackableBehaviour.Status.NOT_FOUND
        ||
        currentState == TrackableBehaviour.Status.NO_POSE
        ||
        currentState == TrackableBehaviour.Status.UNKNOWN);

        detectionStart = (currentState == TrackableBehaviour.Status.TRACKED
        ||
        currentState == TrackableBehaviour.Status.EXTENDED_TRACKED)
        &&
        (lastState == TrackableBehaviour.Status.LIMITED
        ||
        lastState == TrackableBehaviour.Status.NOT_FOUND
        ||
        lastState == TrackableBehaviour.Status.NO_POSE
        ||
        lastState == TrackableBehaviour.Status.UNKNOWN);

        if (boolEnd || detectionStart)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
