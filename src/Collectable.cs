/*
 * Serves as a pickup: when the player's collider enters its trigger, it adds ammunition, knives
 * and healing to the player and then destroys itself. Extra bullets are capped at
 * extraBulletCountMax. Healing adds healRate as a fraction of starting hit points: for example,
 * 0.25 with 100 starting points adds 25, capped at full. Any other collider leaves it in place.
 */
using UnityEngine;

public class Collectable : MonoBehaviour
{
    public int bulletCount;
    public int knifeCount;
    public float healRate;

    void OnTriggerEnter(Collider other)
    {
        if (TPSGameController.thePlayer && other.gameObject == TPSGameController.thePlayer.gameObject)
        {
            if (bulletCount > 0)
            {
                Gunner g = TPSGameController.thePlayer.GetComponent<Gunner>();
                if (g)
                {
                    g.extraBulletCount += bulletCount;
                    if (g.extraBulletCount > g.extraBulletCountMax)
                    {
                        g.extraBulletCount = g.extraBulletCountMax;
                    }
                    g.ExtraBulletCountUpdated();
                }
            }
            if (knifeCount > 0)
            {
                TPSGameController.thePlayer.knifeCount += knifeCount;
            }
            if (healRate > 0)
            {
                Hittable h = TPSGameController.thePlayer.GetComponent<Hittable>();
                if (h)
                {
                    h.hitPoints += healRate * h.startingHitPoints;
                    if (h.hitPoints > h.startingHitPoints)
                    {
                        h.hitPoints = h.startingHitPoints;
                    }
                    h.HealthUpdated();
                }
            }
            // The pickup is destroyed even when every amount is zero.
            Destroy(gameObject);
        }
    }
}
