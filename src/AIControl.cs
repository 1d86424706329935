/*
 * Runs one boss's attacks while its image target is tracked as the correct boss. On each detection
 * frame it takes the AIStateInfo whose bindingStage equals GameManager.currentStage and acts on
 * the state AIStateControl last rolled. Idle counts toward a shot, Meele counts toward a melee
 * hit, and any other state resets both timers and may start the shout. The tick must set
 * selectedInfo before any helper reads it.
 */
using UnityEngine;

/// <summary>
/// Per-stage tuning for one boss: its animator, attack intervals in seconds, and the damage and
/// speed bounds that Random.Range samples on each attack.
/// </summary>
[System.Serializable]
public class AIStateInfo
{
    public StageType bindingStage;
    public Animator bossAnim;

    public float shootInterval;
    public float meeleAttackIntervalIfApplicable;
    public float meeleDamageMax;
    public float meeleDamageMin;
    public float bulletDamageMax;
    public float bulletDamageMin;
    public float bulletSpeedMax;
    public float bulletSpeedMin;

    /// <summary>
    /// Shoot picks one entry from each of these arrays independently, so each needs at least one
    /// element.
    /// </summary>
    public Transform[] prefabList;
    public Transform[] spawnPositions;
    public Transform[] targetPositions;
}

public class AIControl : MonoBehaviour
{
    [SerializeField]
    private AIStateControl stateControl;

    [SerializeField]
    private AIStateInfo[] allStateInfo;

    [SerializeField]
    private DetectionControl detectionControl;

    /// <summary>
    /// Seconds gathered only while the boss is tracked and in the matching state; each timer resets
    /// on its own attack, and both reset when the state is neither Idle nor Meele.
    /// </summary>
    private float shootTimer;
    private float meeleTimer;

    private AIStateInfo selectedInfo;

    // Use this for initialization
    void OnEnable ()
    {
        detectionControl.OnDetectingCorrectBoss += AIStateTick;
    }

    private void OnDisable()
    {
        detectionControl.OnDetectingCorrectBoss -= AIStateTick;
    }

    /// <summary>
    /// Handler for DetectionControl.OnDetectingCorrectBoss, so it runs once per frame only while
    /// the current stage's target is tracked; its target and stage arguments go unused.
    /// </summary>
    private void AIStateTick(Transform target, StageType stage)
    {
        // When several entries share the current stage, the last one wins; with none, selectedInfo
        // keeps its value from an earlier tick.
        for (int i = 0; i < allStateInfo.Length; i++)
        {
            if (allStateInfo[i].bindingStage == GameManager.currentStage)
            {
                selectedInfo = allStateInfo[i];
            }
        }

        if (stateControl.currentAistate == AIState.Idle)
        {
            shootTimer += Time.deltaTime;

            // Strict comparison: with shootInterval 2 at 60 frames per second, about 121 tracked
            // idle frames pass before the shot, and then the timer restarts at zero.
            if (shootTimer > selectedInfo.shootInterval)
            {
                shootTimer = 0;
                Shoot(selectedInfo);

                SetDefault();
            }
        }
        else if (stateControl.currentAistate == AIState.Meele)
        {
            meeleTimer += Time.deltaTime;

            if (meeleTimer > selectedInfo.meeleAttackIntervalIfApplicable)
            {
                meeleTimer = 0;
                // Movement bools are cleared before the attack bool is set, so the animator leaves
                // walk or run.
                SetDefault();

                selectedInfo.bossAnim.SetBool(GetMeeleParam(), true);

                // The melee damage is dealt immediately, not when the animation lands.
                var damage = Random.Range(selectedInfo.meeleDamageMax, selectedInfo.meeleDamageMin);
                GameManager.instance.DamagePlayer(damage);
            }
        }
        else
        {
            shootTimer = 0;
            meeleTimer = 0;

            SetDefault();

            TryShout();
        }
    }

    /// <summary>
    /// Int Random.Range excludes its upper bound, so each branch picks evenly: two attack bools for
    /// Boss1, six for Boss2 and three for any other stage; a roll of 4 on Boss2 gives "attack5".
    /// </summary>
    private string GetMeeleParam()
    {
        var pName = string.Empty;

        if (selectedInfo.bindingStage == StageType.Boss1)
        {
            var i = Random.Range(0, 2);

            if (i == 0)
            {
                pName = "attack1";
            }
            else
            {
                pName = "attack2";
            }
        }
        else if (selectedInfo.bindingStage == StageType.Boss2)
        {
            var i = Random.Range(0, 6);
            
            if (i == 0)
            {
                pName = "attack1";
            }
            else if(i == 1)
            {
                pName = "attack2";
            }
            else if(i == 2)
            {
                pName = "attack3";
            }
            else if (i == 3)
            {
                pName = "attack4";
            }
            else if (i == 4)
            {
                pName = "attack5";
            }
            else
            {
                pName = "attack6";
            }
        }
        else
        {
            var i = Random.Range(0, 3);

            if (i == 0)
            {
                pName = "attack1";
            }
            else if (i == 1)
            {
                pName = "attack2";
            }
            else
            {
                pName = "attack3";
            }

        }

        return pName;
    }

    /// <summary>
    /// Boss1 only clears walk; every other stage clears both walk and run.
    /// </summary>
    private void SetDefault()
    {
        if(selectedInfo.bindingStage == StageType.Boss1)
        {
            selectedInfo.bossAnim.SetBool("walk", false);
        }
        else if (selectedInfo.bindingStage == StageType.Boss2)
        {
            selectedInfo.bossAnim.SetBool("walk", false);
            selectedInfo.bossAnim.SetBool("run", false);
        }
        else
        {
            selectedInfo.bossAnim.SetBool("walk", false);
            selectedInfo.bossAnim.SetBool("run", false);
        }
    }

    /// <summary>
    /// Only Boss3 and Boss4 shout, and only when the rolled state is Shout rather than some other
    /// non-attack state.
    /// </summary>
    private void TryShout()
    {
        if (selectedInfo.bindingStage == StageType.Boss3 || selectedInfo.bindingStage == StageType.Boss4)
        {
            if (stateControl.currentAistate == AIState.Shout)
            {
                selectedInfo.bossAnim.SetBool("shout", true);
            }
        }
    }

    private void TryRun()
    {
        if (selectedInfo.bindingStage != StageType.Boss1)
        {
            selectedInfo.bossAnim.SetBool("run", true);
        }
    }

    private void Walk()
    {
        selectedInfo.bossAnim.SetBool("walk", true);
    }

    private void Shoot(AIStateInfo info)
    {
        // choose random position
        // choose random character position
        // choose random pattern

        // create the object

        var spawn = info.spawnPositions[Random.Range(0, info.spawnPositions.Length)];
        var target = info.targetPositions[Random.Range(0, info.targetPositions.Length)];
        var prefab = info.prefabList[Random.Range(0, info.prefabList.Length)];

        // The clone takes the spawn point's position but the prefab's own rotation.
        var obj = Instantiate(prefab, spawn.position, prefab.rotation);

        var speed = Random.Range(info.bulletSpeedMax, info.bulletSpeedMin);
        var damage = Random.Range(info.bulletDamageMax, info.bulletDamageMin);

        // The prefab must carry a BulletAI; SetTarget runs in the same frame as Instantiate,
        // before the bullet's first Update reads its target.
        obj.GetComponent<BulletAI>().SetTarget(target, speed, damage);
    }
}
