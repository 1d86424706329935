/*
 * Fires the player's projectile for the current stage. Shoot looks up that stage's
 * SpawnableItemPlayer and picks a random spawn point and target. It then draws a prefab from the
 * regular list plus any premium prefabs reported as acquired, and hands the BulletPlayer clone its
 * target, speed and damage.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpawnableItemPlayer
{
    public StageType bindingStage;
    public Transform[] prefabList;
    public Transform[] premiumList;
    public Transform[] spawnPositions;
    public Transform[] targetPositions;
    public float bulletDamageMax;
    public float bulletDamageMin;
    public float bulletSpeedMax;
    public float bulletSpeedMin;
}

public class PlayerControl : MonoBehaviour
{
    [SerializeField]
    private SpawnableItemPlayer[] allItemList;

    public void Shoot()
    {
        var info = GetItemData(GameManager.currentStage);

        var spawn = info.spawnPositions[Random.Range(0, info.spawnPositions.Length)];
        var target = info.targetPositions[Random.Range(0, info.targetPositions.Length)];

        var catAprefab = new List<Transform>();

        for (int i = 0; i < info.prefabList.Length; i++)
        {
            catAprefab.Add(info.prefabList[i]);
        }

        for (int i = 0; i < info.premiumList.Length; i++)
        {
            // A premium prefab joins the pool only if PurchaseUtility reports a product with the
            // prefab's name as acquired; with three regular prefabs and one owned premium, each
            // has a 1 in 4 chance.
            if(PurchaseUtility.IsProductAcquired(info.premiumList[i].name))
            {
                catAprefab.Add(info.premiumList[i]);
            }
        }

        var prefab = catAprefab[Random.Range(0, catAprefab.Count)];

        var obj = Instantiate(prefab, spawn.position, prefab.rotation);

        var speed = Random.Range(info.bulletSpeedMax, info.bulletSpeedMin);
        var damage = Random.Range(info.bulletDamageMax, info.bulletDamageMin);

        obj.GetComponent<BulletPlayer>().SetTarget(target, speed, damage);
    }

    /// <summary>
    /// Returns the last entry bound to the stage, or null when none matches.
    /// </summary>
    private SpawnableItemPlayer GetItemData(StageType currentStage)
    {
        SpawnableItemPlayer i = null;

        for (int j = 0; j < allItemList.Length; j++)
        {
            if (allItemList[j].bindingStage == currentStage)
            {
                i = allItemList[j];
            }
        }

        return i;
    }
}
