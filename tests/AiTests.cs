/*
 * Tests for enemies and allies in a scene from GameTest.Gameplay, with the player standing at the
 * origin. Each test places characters with SpawnEnemy or Instantiate and activates the scene with
 * Start. It then advances simulated time with Seconds or Frames and checks targets, agent
 * destinations, positions or dropped boxes. Gunner.BulletFired is called directly so that a shot
 * is resolved at once, and every test ends by asserting that EngineDriver recorded no errors.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

// Jobs 13 (enemy side), 16 and 17: enemies and allies driven by TPSGameController.UpdateEnemies.
public class AiTests : GameTest
{
    // An ally is built like an enemy (body, health, gun, agent, eyes) with Ally in place of Enemy.
    internal static GameObject AllyPrefab()
    {
        GameObject p = EnemyPrefab();
        // The Enemy is destroyed and the Ally is added on the same prefab object. The single
        // Frames step below lets the destroy take effect, so instances made from the prefab carry
        // only the Ally.
        Object.Destroy(p.GetComponent<Enemy>());
        // Find looks only at direct children, which is where EnemyPrefab put the Eyes object.
        p.AddComponent<Ally>().eyeCenter = p.transform.Find("Eyes").gameObject;
        Frames(1);
        return p;
    }

    static GameObject BoxPrefab(string name)
    {
        GameObject p = Prefab(name);
        // The Collectable gives the drop test something to count with FindObjectsOfType.
        p.AddComponent<Collectable>();
        return p;
    }

    [Fact]
    public void EnemyTargetsThePlayerAndItsShotHitsByRay()
    {
        GameScene s = Gameplay();
        // Looking at Vector3.zero makes the enemy, 10 m away on +z, face the player.
        Enemy e = SpawnEnemy(EnemyPrefab(), new Vector3(0, 0, 10), Vector3.zero);
        s.Start();
        Seconds(1.2f);
        Assert.Same(s.playerHittable, e.meGunner.targetHittable);
        Assert.True(e.anim.GetBool("isShooting"));

        e.meGunner.BulletFired();

        // The player starts at 100 hit points (Character in Gameplay), so this range allows
        // exactly one hit of 5 to 10.
        Assert.InRange(s.playerHittable.hitPoints, 90f, 95f);
        Assert.Equal(1, s.controller.shotsFiredInThisSecond);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void HealthBoxDropsByProbabilityAndNeverAtOrBelowAThousandth()
    {
        GameScene s = Gameplay();
        s.controller.enemyDropHealthBoxPrefab = BoxPrefab("HealthBox");
        s.controller.enemyHealthBoxDropProb = 0.5f;
        GameObject prefab = EnemyPrefab();
        // Enemies stand 3 m apart from x = -45 to x = 42 on z = -60, facing the origin.
        Enemy[] enemies = Enumerable.Range(0, 30).Select(i => SpawnEnemy(prefab, new Vector3(i * 3 - 45, 0, -60), Vector3.zero)).ToArray();
        s.Start();
        for (int i = 0; i < 20; i++) enemies[i].meHittable.ReceiveDamage(100);
        int dropped = Object.FindObjectsOfType<Collectable>().Length;
        // At probability 0.5 the expected count for 20 kills is 10, and this wide band keeps the
        // test from failing by chance.
        Assert.InRange(dropped, 4, 16);

        s.controller.enemyHealthBoxDropProb = 0.001f;
        // Each enemy has 30 hit points, so 100 damage kills it at once.
        for (int i = 20; i < 30; i++) enemies[i].meHittable.ReceiveDamage(100);
        Assert.Equal(dropped, Object.FindObjectsOfType<Collectable>().Length);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void EnemySeesThePlayerChasesAndStopsToShootInGunRange()
    {
        GameScene s = Gameplay();
        // The spawn distance of 29 m is beyond the 25 m gunRange that Character sets, so the enemy
        // sees the player but cannot shoot yet.
        Enemy e = SpawnEnemy(EnemyPrefab(), new Vector3(0, 0, 29), Vector3.zero);
        s.Start();
        Seconds(1.2f);
        Assert.True(e.iHaveSeenThePlayerOnce);
        Assert.Null(e.meGunner.targetHittable);
        // While it chases, the agent's destination is the player's position, the origin.
        Assert.Equal(Vector3.zero, e.myAgent.destination);
        Assert.True(e.anim.GetBool("isMoving"));

        Seconds(2);
        Assert.Same(s.playerHittable, e.meGunner.targetHittable);
        float z = e.transform.position.z;
        // The enemy has closed to within the 25 m gun range.
        Assert.InRange(z, 20f, 25f);
        Seconds(1);
        // One second later its z is unchanged to 3 decimals, so it has stopped moving in order to
        // shoot.
        Assert.Equal(z, e.transform.position.z, 3);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void EnemyDoesNotSeeBehindItselfOrThroughWallsAndPrefersItsTargetInMind()
    {
        GameScene s = Gameplay();
        GameObject prefab = EnemyPrefab();
        // This enemy faces +z, away from the player.
        Enemy away = SpawnEnemy(prefab, new Vector3(0, 0, 10), new Vector3(0, 0, 20));
        Enemy walled = SpawnEnemy(prefab, new Vector3(10, 0, 0), Vector3.zero);
        // The wall sits at x = 5, between the origin and the enemy at x = 10, and rises to y =
        // 2.5, above the eye height of 1.6.
        Box("Wall", "WallsLayer", new Vector3(5, 1, 0), new Vector3(0.5f, 3, 3));
        Enemy minded = SpawnEnemy(prefab, new Vector3(0, 0, -10), Vector3.zero);
        // This enemy sees the player but has walled in mind, and the test expects walled to be
        // chosen as its target.
        minded.targetInMind = walled.meHittable;
        s.Start();
        Seconds(1.5f);
        Assert.False(away.iHaveSeenThePlayerOnce);
        Assert.False(walled.iHaveSeenThePlayerOnce);
        Assert.Null(walled.meGunner.targetHittable);
        // An unchanged position shows that walled never started to chase.
        Assert.Equal(new Vector3(10, 0, 0), walled.transform.position);
        Assert.True(minded.iHaveSeenThePlayerOnce);
        Assert.Same(walled.meHittable, minded.meGunner.targetHittable);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void GunfireAndADroppedBodyDrawEnemies()
    {
        GameScene s = Gameplay();
        GameObject prefab = EnemyPrefab();
        Enemy shot = SpawnEnemy(prefab, new Vector3(0, 0, 10), Vector3.zero);
        // The listener is 50 m from the player, inside the 55 m sound range set below, and faces
        // away from the player.
        Enemy listener = SpawnEnemy(prefab, new Vector3(0, 0, -50), new Vector3(0, 0, -60));
        Enemy body = SpawnEnemy(prefab, new Vector3(60, 0, 0), new Vector3(60, 0, -10));
        // The watcher faces the body from 20 m but is about 63 m from the player, out of earshot
        // of the shot.
        Enemy watcher = SpawnEnemy(prefab, new Vector3(60, 0, 20), new Vector3(60, 0, 0));
        s.Start();
        Seconds(1);
        s.playerGunner.gunSoundRange = 55;
        s.playerGunner.targetHittable = shot.meHittable;

        s.playerGunner.BulletFired();

        Assert.False(watcher.myAgent.hasPath);
        Assert.InRange(listener.myAgent.destination.magnitude, 0f, 15f);
        // The listener has turned to face +z, toward the gunfire.
        Assert.InRange(Vector3.Angle(Vector3.forward, listener.transform.forward), 0f, 2f);
        body.meHittable.ReceiveDamage(100);
        Assert.InRange((watcher.myAgent.destination - body.transform.position).magnitude, 0f, 6f);
        Seconds(4);
        Assert.InRange((watcher.transform.position - body.transform.position).magnitude, 0f, 8f);
        Assert.Equal(0f, listener.transform.position.y);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void AllyFollowsThePlayerByTriggerAndShootsAnEnemyItSees()
    {
        GameScene s = Gameplay();
        Ally ally = Object.Instantiate(AllyPrefab(), new Vector3(20, 0, 0), Quaternion.identity).GetComponent<Ally>();
        // The enemy faces away from the player and the ally, so the test does not depend on it
        // shooting first.
        Enemy e = SpawnEnemy(EnemyPrefab(), new Vector3(10, 0, 18), new Vector3(10, 0, 30));
        GameObject zone = new GameObject("FollowZone");
        // The trigger sphere surrounds the player at the origin, so the follow effect fires on
        // activation.
        zone.AddComponent<SphereCollider>().isTrigger = true;
        zone.AddComponent<SymmetricTrigger>();
        zone.AddComponent<Triggerer>().allyToFollowPlayer = ally;
        s.Start();
        Frames(1);
        Assert.Same(s.playerObject, ally.followedObject);

        Seconds(7);
        // The ally has walked from 20 m out and stops 2.5 to 3.1 m from the player.
        Assert.InRange(ally.transform.position.magnitude, 2.5f, 3.1f);
        Assert.Same(e.meHittable, ally.meGunner.targetHittable);
        ally.meGunner.BulletFired();
        // Below 30 means the enemy was damaged from its starting 30 hit points.
        Assert.True(e.meHittable.hitPoints < 30);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void FollowThePlayerEffectWithNoPlayerLeavesTheAllyAndTheOtherEffectsRun()
    {
        // No Gameplay call is made here, so the scene has no player for the ally to follow.
        Ally ally = Object.Instantiate(AllyPrefab(), new Vector3(20, 0, 0), Quaternion.identity).GetComponent<Ally>();
        ally.meGunner.extraBulletCount = 0;
        GameObject crate = Box("Crate", "BulletTargetLayer", new Vector3(0, 1, 5), Vector3.one);
        Hittable h = crate.AddComponent<Hittable>();
        Triggerer t = crate.AddComponent<Triggerer>();
        t.allyToFollowPlayer = ally;
        t.gunnerToFillExtraBullets = ally.meGunner;
        Frames(1);
        // One more than the remaining hit points makes the damage kill the crate, which runs all
        // of its Triggerer effects.
        h.ReceiveDamage(h.hitPoints + 1);
        Assert.Null(ally.followedObject);
        Assert.Equal(ally.meGunner.extraBulletCountMax, ally.meGunner.extraBulletCount);
        Assert.Empty(EngineDriver.Errors);
    }
}
