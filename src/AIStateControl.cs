/*
 * Picks the boss's behaviour state on a timer. While the correct boss is tracked it adds each
 * frame's time, and once more than aiInterval seconds have built up it rolls a new currentAistate
 * from the profile for the current stage. AIControl reads that state every frame.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AIStateProfile
{
    public StageType stage;
    public List<StateProbabilty> probList;
}

[System.Serializable]
public class StateProbabilty
{
    public AIState state;

    [Range(0, 1)]
    public float probablity;
}

public class AIStateControl : MonoBehaviour
{
    [SerializeField]
    private DetectionControl detectionControl;

    float aiTimer;

    [SerializeField]
    float aiInterval = 0.8f;

    [SerializeField]
    List<AIStateProfile> profile = new List<AIStateProfile>();

    public AIState currentAistate;

    // Use this for initialization
    void OnEnable()
    {
        detectionControl.OnDetectingCorrectBoss += OnDetectingBoss;
	}

    private void OnDisable()
    {
        detectionControl.OnDetectingCorrectBoss -= OnDetectingBoss;
    }

    private void OnDetectingBoss(Transform target, StageType stage)
    {
        aiTimer += Time.deltaTime;

        if (aiTimer > aiInterval)
        {
            aiTimer = 0;

            AItick();
        }
    }

    void AItick()
    {
        Debug.LogWarning("ai tick!");

        // The last profile matching the current stage is used; a matching profile must exist,
        // since its list is read below.
        AIStateProfile selectedProfile = null;

        for (int i = 0; i < profile.Count; i++)
        {
            if (profile[i].stage == GameManager.currentStage)
            {
                selectedProfile = profile[i];
            }
        }

        AIState state = AIState.Idle;

        // Entries are tried in list order, each with its own roll, and the first to pass wins,
        // with Idle as the fallback; with Meele 0.3 then Shout 0.5, Meele gets 30%, Shout 0.7 ×
        // 0.5 = 35% and Idle the other 35%.
        for (int i = 0; i < selectedProfile.probList.Count; i++)
        {
            if (Random.value < selectedProfile.probList[i].probablity)
            {
                state = selectedProfile.probList[i].state;
                break;
            }
            else
            {
                continue;
            }
        }

        currentAistate = state;
    }
}
