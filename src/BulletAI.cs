/*
 * Enemy projectile that flies toward the target given by SetTarget and freezes while the game is
 * paused or over. It is destroyed on reaching the target, or three seconds after touching an
 * object tagged "arPlayer", which also damages the player.
 */
using UnityEngine;

public class BulletAI : MonoBehaviour
{
    private Transform targetPos;

    private float speedOfBullet;
    private float damageForThisBullet;

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (GameManager.instance.isGameOver || GameManager.instance.isGamePaused)
        {
            return;
        }

        transform.position = Vector3.MoveTowards(transform.position, targetPos.position, speedOfBullet * Time.deltaTime);

        var dist = Vector3.Distance(transform.position, targetPos.position);
        // Arrival within 0.01 units destroys the bullet at once and cancels any pending delayed
        // destroy.
        if (dist < 0.01f)
        {
            if(IsInvoking("NowDestroy"))
            {
                CancelInvoke("NowDestroy");
            }

            Destroy(gameObject);
        }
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

        if (col.CompareTag("arPlayer"))
        {
            Debug.LogWarning("player hit korse");

            GameManager.instance.DamagePlayer(damageForThisBullet);
            // The bullet is not destroyed on hit and keeps moving; each new trigger entry on the
            // player deals damage again and schedules another destroy.
            Invoke("NowDestroy", 3);
        }
    }

    private void NowDestroy()
    {
        if (IsInvoking("NowDestroy"))
        {
            CancelInvoke("NowDestroy");
        }

        Destroy(gameObject);
    }
}
