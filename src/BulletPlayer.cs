/*
 * Player projectile that moves toward its target each frame, unless the game is paused or over,
 * until it enters a collider tagged "boss". The hit damages the boss, sets a random hit-reaction
 * bool on that collider's Animator and destroys the bullet. Reaching the target does not destroy
 * it.
 */
using UnityEngine;

public class BulletPlayer : MonoBehaviour
{
    private Transform targetPos;

    private float speedOfBullet;
    private float damageForThisBullet;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.instance.isGameOver || GameManager.instance.isGamePaused)
        {
            return;
        }

        // targetPos stays null until SetTarget runs, so SetTarget must come before the first
        // Update, as PlayerControl.Shoot does right after Instantiate.
        transform.position = Vector3.MoveTowards(transform.position, targetPos.position, speedOfBullet * Time.deltaTime);
    }

    public void SetTarget(Transform target, float speed, float damage)
    {
        targetPos = target;
        speedOfBullet = speed;
        damageForThisBullet = damage;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (GameManager.instance.isGameOver || GameManager.instance.isGamePaused)
        {
            return;
        }

        if (col.CompareTag("boss"))
        {
            Debug.LogWarning("boss hit korse");

            GameManager.instance.DamageBoss(damageForThisBullet);

            var pName = string.Empty;

            // Int Random.Range excludes its upper bound: on Boss1 a roll of 1 gives "gethit1" and
            // 0 gives "gethit2"; on Boss2 the rolls 1, 2 and 0 map to "gethit1", "gethit2" and
            // "gethit3"; other stages always use "gethit1".
            if (GameManager.currentStage == StageType.Boss1)
            {
                var i = Random.Range(0, 2);

                if (i == 1)
                {
                    pName = "gethit1";
                }
                else
                {
                    pName = "gethit2";
                }
            }
            else if (GameManager.currentStage == StageType.Boss2)
            {
                var i = Random.Range(0, 3);
                if (i == 1)
                {
                    pName = "gethit1";
                }
                else if (i == 2)
                {
                    pName = "gethit2";
                }
                else
                {
                    pName = "gethit3";
                }
            }
            else
            {
                pName = "gethit1";
            }

            // The collider's object must carry the Animator; the bool stays true until something
            // clears it, such as a BetterTrigger on that animator state.
            col.GetComponent<Animator>().SetBool(pName, true);

            Destroy(gameObject);
        }
    }
}
