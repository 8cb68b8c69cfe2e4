/*
 * Drives enemy waves on a timeline: Update runs a tutorial turret loop during the first game and
 * otherwise calls SpawnUpdate every frame. SpawnUpdate picks a phase from
 * InGame_GameManager.playTimeSecond, writes per-type settings (HP multiplier, count per wave,
 * delay, exp drop prefab) into fields, and starts or stops the turret, tank and drone coroutines.
 * Each coroutine loops while DataManager.instance.inGameStarted is true and reads those fields
 * afresh on every wave. On each wave it builds a drop list and calls SpawnEnemy, which places
 * enemies on ground 20 units from the player under the enemies transform. At 600 seconds all loops
 * stop, existing enemies are killed and one boss spawns.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class EnemySpawnManager : MonoBehaviour
{
    /// <summary>
    /// Parent of every spawned enemy; at the boss phase its children are the enemies that get
    /// killed.
    /// </summary>
    [SerializeField] private Transform enemies;

    /// <summary>
    /// The phases index this array from 0 to 3, so it needs at least four entries; later phases
    /// pick higher indexes.
    /// </summary>
    [SerializeField] private GameObject[] Prefab_DropItem_Exps;
    /// <summary>
    /// Appended after the exp item to every regular wave's drop list.
    /// </summary>
    [SerializeField] private GameObject[] Prefab_DropItem_Others;

    [SerializeField] private GameObject Prefab_Turret_Tutorial;
    [SerializeField] private GameObject Prefab_turret;
    [SerializeField] private GameObject Prefab_tank;
    [SerializeField] private GameObject Prefab_drone;
    [SerializeField] private GameObject Prefab_boss;

    /// <summary>
    /// Per-type wave settings are written by SpawnUpdate and read by the spawn coroutines at each
    /// wave; a phase that does not set a field keeps whatever an earlier phase wrote.
    /// </summary>
    private float turretHP_Multipler;
    private int turretSpawnCount;
    private float turretSpawnDelay;
    private GameObject turretExpDropItem;

    private float tankHP_Multipler;
    private int tankSpawnCount;
    private float tankSpawnDelay;
    private GameObject tankExpDropItem;

    private float droneHP_Multipler;
    private int droneSpawnCount;
    private float droneSpawnDelay;
    private GameObject droneExpDropItem;

    /// <summary>
    /// Makes the boss phase's music, clear-out and boss spawn happen only once.
    /// </summary>
    private bool bossSpawned;

    /// <summary>
    /// Coroutine handles double as running flags: a phase starts a loop only when its handle is
    /// null, and sets the handle back to null when it stops that loop.
    /// </summary>
    private Coroutine Turret_Tutorial_Spawn_Coroutine;
    private Coroutine TurretSpawn_Coroutine;
    private Coroutine DroneSpawn_Coroutine;
    private Coroutine TankSpawn_Coroutine;

    private void Update()
    {
        // The tutorial loop is started once; after isFirstGame turns false, SpawnUpdate takes over
        // on the next frame.
        if (DataManager.instance.isFirstGame)
        {
            if (Turret_Tutorial_Spawn_Coroutine == null)
            {
                Turret_Tutorial_Spawn_Coroutine = StartCoroutine(Turret_Tutorial_Spawn());
            }
        }
        else
        {
            SpawnUpdate();
        }
    }

    public void SpawnUpdate()
    {
        // Runs every frame, so branches go from the latest threshold down and each assignment is
        // guarded to write only on change. Timeline: under 60 s turrets only; 120 s adds drones;
        // 180 s drops drones; 300 s adds tanks; 420 s swaps turrets for 20-drone groups; 480 s
        // swaps drones back for 4 turrets at ×5 HP; 540 s runs all three; 600 s the boss.
        if (InGame_GameManager.instance.playTimeSecond >= 600)
        {
            if (TurretSpawn_Coroutine != null)
            {
                StopCoroutine(TurretSpawn_Coroutine);
                TurretSpawn_Coroutine = null;
            }

            if (TankSpawn_Coroutine != null)
            {
                StopCoroutine(TankSpawn_Coroutine);
                TankSpawn_Coroutine = null;
            }

            if (DroneSpawn_Coroutine != null)
            {
                StopCoroutine(DroneSpawn_Coroutine);
                DroneSpawn_Coroutine = null;
            }

            if (turretSpawnCount != 0)
            {
                turretSpawnCount = 0;
            }

            if (tankSpawnCount != 0)
            {
                tankSpawnCount = 0;
            }

			if (droneSpawnCount != 0)
			{
				droneSpawnCount = 0;
			}

			// Kills every current child of enemies before the boss appears; the boss gets HP ×1
			// and a null drop list.
			if (bossSpawned == false)
            {
                AudioManager.instance.PlayBGM(AudioManager.BGM_List.Boss_Theme);

                for (int i = 0; i < enemies.childCount; ++i)
                {
                    enemies.GetChild(i).GetComponent<EnemyController>().Die(false);
                }

				SpawnEnemy(Prefab_boss, 1, false, 1f, null);
				bossSpawned = true;
			}
        }
		else if (InGame_GameManager.instance.playTimeSecond >= 540)
		{
			// Final pre-boss phase: turrets 2 per second at ×5 HP, tanks 2 every 4 s, drones every
			// 10 s at ×3 HP. The drone count is not set here, so it keeps the last value written,
			// 20 after the 420-second phase.
			if (turretHP_Multipler != 5)
			{
				turretHP_Multipler = 5;
			}

			if (turretSpawnCount != 2)
			{
				turretSpawnCount = 2;
			}

			if (turretSpawnDelay != 1)
			{
				turretSpawnDelay = 1;
			}

            if (tankSpawnDelay != 4)
            {
                tankSpawnDelay = 4f;
            }

            if (tankSpawnCount != 2)
            {
                tankSpawnCount = 2;
            }

            if (droneSpawnDelay != 10)
			{
				droneSpawnDelay = 10;
			}

			if (droneHP_Multipler != 3)
			{
				droneHP_Multipler = 3;
			}

			if (DroneSpawn_Coroutine == null)
			{
				DroneSpawn_Coroutine = StartCoroutine(DroneSpawn());
			}

			if (turretExpDropItem != Prefab_DropItem_Exps[2])
			{
				turretExpDropItem = Prefab_DropItem_Exps[2];
			}

			if (droneExpDropItem != Prefab_DropItem_Exps[2])
			{
				droneExpDropItem = Prefab_DropItem_Exps[2];
			}

			if (tankExpDropItem != Prefab_DropItem_Exps[3])
			{
				tankExpDropItem = Prefab_DropItem_Exps[3];
			}
		}
		else if (InGame_GameManager.instance.playTimeSecond >= 480)
		{
			// Drones stop here, and turrets, which were stopped at 420 s, are restarted with 4 per
			// wave.
			if (DroneSpawn_Coroutine != null)
			{
				StopCoroutine(DroneSpawn_Coroutine);
				DroneSpawn_Coroutine = null;
			}

			if (turretHP_Multipler != 5)
			{
				turretHP_Multipler = 5;
			}

			if (turretSpawnCount != 4)
			{
				turretSpawnCount = 4;
			}

			if (turretSpawnDelay != 1)
			{
				turretSpawnDelay = 1;
			}

			if (tankHP_Multipler != 2)
			{
				tankHP_Multipler = 2;
			}

			if (turretExpDropItem != Prefab_DropItem_Exps[2])
			{
				turretExpDropItem = Prefab_DropItem_Exps[2];
			}

			if (droneExpDropItem != Prefab_DropItem_Exps[1])
			{
				droneExpDropItem = Prefab_DropItem_Exps[1];
			}

			if (tankExpDropItem != Prefab_DropItem_Exps[3])
			{
				tankExpDropItem = Prefab_DropItem_Exps[3];
			}

			if (TurretSpawn_Coroutine == null)
			{
				TurretSpawn_Coroutine = StartCoroutine(TurretSpawn());
			}
		}
		else if (InGame_GameManager.instance.playTimeSecond >= 420)
		{
			// The turret loop is stopped and its count zeroed; tanks started at 300 s keep running
			// alongside the 20-drone groups.
			if (TurretSpawn_Coroutine != null)
			{
				StopCoroutine(TurretSpawn_Coroutine);
				TurretSpawn_Coroutine = null;
			}

			if (turretSpawnCount != 0)
			{
				turretSpawnCount = 0;
			}

			if (droneSpawnCount != 20)
			{
				droneSpawnCount = 20;
			}

			if (DroneSpawn_Coroutine == null)
			{
				DroneSpawn_Coroutine = StartCoroutine(DroneSpawn());
			}
		}
		else if (InGame_GameManager.instance.playTimeSecond >= 300)
		{
			if (turretHP_Multipler != 2)
			{
				turretHP_Multipler = 2;
			}

			if (turretSpawnCount != 3)
			{
				turretSpawnCount = 3;
			}

			if (turretSpawnDelay != 1)
			{
				turretSpawnDelay = 1;
			}

			// Tanks use the base settings from the opening phase: 1 tank every 3 s at ×1 HP.
			if (TankSpawn_Coroutine == null)
			{
				TankSpawn_Coroutine = StartCoroutine(TankSpawn());
			}
		}
		else if (InGame_GameManager.instance.playTimeSecond >= 180)
		{
			// Drones started at 120 s stop here.
			if (DroneSpawn_Coroutine != null)
			{
				StopCoroutine(DroneSpawn_Coroutine);
				DroneSpawn_Coroutine = null;
			}

			if (turretHP_Multipler != 1)
			{
				turretHP_Multipler = 1;
			}

			if (turretSpawnCount != 3)
			{
				turretSpawnCount = 3;
			}

			if (turretSpawnDelay != 1)
			{
				turretSpawnDelay = 1;
			}
		}
        else if (InGame_GameManager.instance.playTimeSecond >= 120)
        {
            if (turretHP_Multipler != 2)
            {
                turretHP_Multipler = 2;
            }

            if (turretSpawnCount != 3)
            {
                turretSpawnCount = 3;
            }

            if (turretSpawnDelay != 2)
            {
                turretSpawnDelay = 2;
            }

            // First drone loop: groups of 10 every 15 s at ×1 HP, using values set in the opening
            // phase.
            if (DroneSpawn_Coroutine == null)
            {
                DroneSpawn_Coroutine = StartCoroutine(DroneSpawn());
            }

            if (turretExpDropItem != Prefab_DropItem_Exps[1])
            {
                turretExpDropItem = Prefab_DropItem_Exps[1];
            }

            if (droneExpDropItem != Prefab_DropItem_Exps[0])
            {
                droneExpDropItem = Prefab_DropItem_Exps[0];
            }

            if (tankExpDropItem != Prefab_DropItem_Exps[2])
            {
                tankExpDropItem = Prefab_DropItem_Exps[2];
            }
        }
        else if (InGame_GameManager.instance.playTimeSecond >= 60)
        {
            if (turretHP_Multipler != 1)
            {
                turretHP_Multipler = 1;
            }

            if (turretSpawnCount != 2)
            {
                turretSpawnCount = 2;
            }

            if (turretSpawnDelay != 1)
            {
                turretSpawnDelay = 1;
            }
        }
        else
        {
            // Opening phase, the only one that writes every drone and tank base value and the
            // first to start the turret loop; later phases change only some of these.
            if (turretHP_Multipler != 1)
            {
                turretHP_Multipler = 1;
            }

            if (turretSpawnCount != 1)
            {
                turretSpawnCount = 1;
            }

            if (turretSpawnDelay != 1)
            {
                turretSpawnDelay = 1;
            }

            if (droneHP_Multipler != 1)
            {
                droneHP_Multipler = 1;
            }

            if (droneSpawnCount != 10)
            {
                droneSpawnCount = 10;
            }

            if (droneSpawnDelay != 15)
            {
                droneSpawnDelay = 15;
            }

            if (tankHP_Multipler != 1)
            {
                tankHP_Multipler = 1;
            }

            if (tankSpawnCount != 1)
            {
                tankSpawnCount = 1;
            }

            if (tankSpawnDelay != 3)
            {
                tankSpawnDelay = 3;
            }

            if (turretExpDropItem != Prefab_DropItem_Exps[0])
            {
                turretExpDropItem = Prefab_DropItem_Exps[0];
            }

            if (droneExpDropItem != Prefab_DropItem_Exps[0])
            {
                droneExpDropItem = Prefab_DropItem_Exps[0];
            }

            if (tankExpDropItem != Prefab_DropItem_Exps[0])
            {
                tankExpDropItem = Prefab_DropItem_Exps[0];
            }

            if (TurretSpawn_Coroutine == null)
            {
                TurretSpawn_Coroutine = StartCoroutine(TurretSpawn());
            }
        }
    }

    private void SpawnEnemy(GameObject enemyPrefab, int count, bool isGroupSpawn, float hpMultipler, List<GameObject> dropItems)
    {
        // Enemies are placed on a ring this far from the player, measured on the XZ plane.
        const float spawnDist = 20;

        Vector3 spawnPos;
        Vector3 spawnDir;

        // Up to ten points are tried, however long the frame and even while paused.
        for (int attempt = 0; attempt < 10; attempt++)
        {
            // A random direction scaled to 20 units; the 1 unit of height added next is where the
            // ground rays start.
            Vector2 circlePoint = Random.insideUnitCircle.normalized * spawnDist;
            spawnPos = InGame_GameManager.instance.playerController.transform.position + new Vector3(circlePoint.x, 1f, circlePoint.y);

            Vector2 p1 = new Vector2(InGame_GameManager.instance.playerController.transform.position.x, InGame_GameManager.instance.playerController.transform.position.z);
            Vector2 p2 = new Vector2(spawnPos.x, spawnPos.z);
            // Rejects a point that ends up nearer than the ring, as happens when the sampled
            // vector normalizes to zero and the point lands on the player.
            if ((p2 - p1).sqrMagnitude < spawnDist * spawnDist)
            {
                continue;
            }

            // A point needs ground within 100 units below it and no enemy collider inside a
            // 0.5-radius capsule around it.
            if (!Physics.Raycast(spawnPos, Vector3.down, out RaycastHit hit, 100f, LayerMask.GetMask("Ground")))
            {
                continue;
            }

            if (Physics.OverlapCapsule(spawnPos + Vector3.up, spawnPos + Vector3.down, 0.5f, LayerMask.GetMask("Enemy")).Length > 0)
            {
                continue;
            }

            // The spawn rotation faces the player horizontally because y is cleared.
            spawnDir = InGame_GameManager.instance.playerController.transform.position - spawnPos;
            spawnDir.y = 0;

            // Snaps the point onto the ground surface found from one unit above.
            Physics.Raycast(new Ray(spawnPos + Vector3.up, Vector3.down), out hit, Mathf.Infinity, LayerMask.GetMask("Ground"));
            spawnPos = hit.point;
            // Group spawn: the first enemy stands on the snapped point and each later one steps 2
            // units in a random direction from the previous one, so 10 drones form a random walk;
            // these offsets get no ground or overlap check. All enemies of one call share the same
            // dropItems list, and HP is the prefab's value times hpMultipler, e.g. 100 × 3 = 300.
            if (isGroupSpawn)
            {
                for (int i = 0; i < count; ++i)
                {
                    if (i > 0)
                    {
                        circlePoint = Random.insideUnitCircle.normalized * 2;
                        spawnPos += new Vector3(circlePoint.x, 0f, circlePoint.y);
                    }

                    EnemyController newEnemyController = Instantiate(enemyPrefab, spawnPos, Quaternion.LookRotation(spawnDir), enemies).GetComponent<EnemyController>();
                    newEnemyController.hp = newEnemyController.hp * hpMultipler;
                    newEnemyController.dropItemPrefabs = dropItems;
                }

                return;
            }

            // Single spawn: the same circle point is rebuilt and re-checked; if ground or free
            // space is now missing, break ends the call with nothing spawned.
            spawnPos = InGame_GameManager.instance.playerController.transform.position + new Vector3(circlePoint.x, 1f, circlePoint.y);
            if (!Physics.Raycast(spawnPos, Vector3.down, 100f, LayerMask.GetMask("Ground")))
            {
                break;
            }

            if (Physics.OverlapCapsule(spawnPos + Vector3.up, spawnPos + Vector3.down, 0.5f, LayerMask.GetMask("Enemy")).Length > 0)
            {
                break;
            }

            spawnDir = InGame_GameManager.instance.playerController.transform.position - spawnPos;
            spawnDir.y = 0;

            Physics.Raycast(new Ray(spawnPos + Vector3.up, Vector3.down), out hit, Mathf.Infinity, LayerMask.GetMask("Ground"));
            spawnPos = hit.point;

            GameObject newEnemy = Instantiate(enemyPrefab, spawnPos, Quaternion.LookRotation(spawnDir), enemies);
            EnemyController newEnemyController2 = newEnemy.GetComponent<EnemyController>();
            newEnemyController2.hp = newEnemyController2.hp * hpMultipler;
            newEnemyController2.dropItemPrefabs = dropItems;

            // One enemy per recursion: count 3 spawns here, then recurses with 2, then 1, each
            // call searching a fresh point; the break stops this call's own loop after the nested
            // calls return. A count of 0 still spawns one, since the test comes after the spawn.
            count--;
            if (count <= 0)
            {
                return;
            }

            SpawnEnemy(enemyPrefab, count, isGroupSpawn, hpMultipler, dropItems);
            break;
        }
    }

    private IEnumerator Turret_Tutorial_Spawn()
    {
        // Spawns one tutorial turret per second at base HP with no drop list, for as long as the
        // game is running.
        while (DataManager.instance.inGameStarted)
        {
            SpawnEnemy(Prefab_Turret_Tutorial, 1, false, 1, null);
            yield return new WaitForSeconds(1f);
        }
    }

    private IEnumerator TurretSpawn()
    {
        while (DataManager.instance.inGameStarted)
        {
            // A new list is built per wave: the phase's current exp prefab first, then every other
            // drop prefab.
            List<GameObject> dropItems = new List<GameObject>();
            dropItems.Add(turretExpDropItem);

            foreach (var item in Prefab_DropItem_Others)
            {
                dropItems.Add(item);
            }

            SpawnEnemy(Prefab_turret, turretSpawnCount, false, turretHP_Multipler, dropItems);
            // The delay is read after the spawn, so a change of delay by a phase applies from the
            // next wait; WaitForSeconds runs on scaled time, so waves pause while Time.timeScale
            // is 0.
            yield return new WaitForSeconds(turretSpawnDelay);
        }
    }

    private IEnumerator DroneSpawn()
    {
        while (DataManager.instance.inGameStarted)
        {
            List<GameObject> dropItems = new List<GameObject>();
            dropItems.Add(droneExpDropItem);

            foreach (var item in Prefab_DropItem_Others)
            {
                dropItems.Add(item);
            }

            // Drones are the only type spawned as a group.
            SpawnEnemy(Prefab_drone, droneSpawnCount, true, droneHP_Multipler, dropItems);
            yield return new WaitForSeconds(droneSpawnDelay);
        }
    }

    private IEnumerator TankSpawn()
    {
        // The loop ends on its own once inGameStarted turns false; TankSpawn_Coroutine is not
        // cleared then.
        while (DataManager.instance.inGameStarted)
        {
            List<GameObject> dropItems = new List<GameObject>();
            dropItems.Add(tankExpDropItem);

            foreach (var item in Prefab_DropItem_Others)
            {
                dropItems.Add(item);
            }

            SpawnEnemy(Prefab_tank, tankSpawnCount, false, tankHP_Multipler, dropItems);
            yield return new WaitForSeconds(tankSpawnDelay);
        }
    }
}
