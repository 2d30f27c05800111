/*
 * Spawner placed on a grid cell that stays hidden and inactive until enough game time has passed,
 * then periodically creates enemies on the neighbouring cell in its spawn direction. Start reads
 * its settings from SpawnCrystalInfo and, when a checkpoint is selected, restores timers, spawn
 * count and health from the matching CheckpointSpawnCrystalInfo. Update counts time only while the
 * game runs and unpaused, and it shortens the spawn delay as mobs accumulate. Awake and OnDestroy
 * add and remove the crystal from the level controller's list.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class SpawnCrystal : MonoBehaviour
{
    public SpawnCrystalInfo info;
    public Cell curCell;

    //спавн
    public float curSpawnDelay;
    public float delayCounter;
    public int spawnedMobsCount;
    public Vector2 spawnNode;

    //различные статусы
    public bool isWorking;
    public float totalTimeSinceCreate;

    /// <summary>
    /// The turret, model, health bar and collider are switched off here and switched back on in
    /// Update once the crystal starts working.
    /// </summary>
    void Awake()
    {
        this.GetComponent<MovingTurret>().enabled = false;
        this.GetComponent<MovingTurret>().model.gameObject.SetActive(false);
        this.GetComponent<MovingTurret>().healthbar.gameObject.SetActive(false);
        this.collider.enabled = false;
        TempLevelController.runtime.spawnCrystals.Add(this);
    }

    void Start()
    {
        // A start delay of 0 turns this component off before any setup, so Update never runs and
        // the crystal stays hidden.
        if (info.startDelay == 0)
        {
            enabled = false;
            return;
        }

        // Coordinates are truncated to int to find the grid node.
        curCell = FillGrid.runtime.grid.GetNodeAt((int)info.cellCoords.x, (int)info.cellCoords.y).nodeCell;

        // Spawn position is the neighbouring cell in the spawn direction, e.g. cell (4,7) facing
        // Right adds (0,-1) and spawns at (4,6).
        spawnNode = info.cellCoords + Common.getDeltaBySpawnDirection(info.direction);

        if (info.direction == SpawnDirection.BottomLeft)
        {
            transform.rotation = Quaternion.Euler(0, 45, 0);
        }
        else if (info.direction == SpawnDirection.BottomRight)
        {
            transform.rotation = Quaternion.Euler(0, -45, 0);
        }
        else if (info.direction == SpawnDirection.Left)
        {
            transform.rotation = Quaternion.Euler(0, 90, 0);
        }
        else if (info.direction == SpawnDirection.Right)
        {
            transform.rotation = Quaternion.Euler(0, -90, 0);
        }
        else if (info.direction == SpawnDirection.Top)
        {
            transform.rotation = Quaternion.Euler(0, 180, 0);
        }
        else if (info.direction == SpawnDirection.TopLeft)
        {
            transform.rotation = Quaternion.Euler(0, 135, 0);
        }
        else if (info.direction == SpawnDirection.TopRight)
        {
            transform.rotation = Quaternion.Euler(0, -135, 0);
        }
        else if (info.direction == SpawnDirection.Bottom || info.direction == SpawnDirection.Center)
        {
            transform.rotation = Quaternion.identity;
        }

        // Checkpoint data is matched to this crystal by exact cell coordinates; with no checkpoint
        // or no match, the crystal starts from the level's start delay with all counters at zero.
        var cpInfo = Common.getSelectedCheckpoint();
        CheckpointSpawnCrystalInfo curInfoCP = null;
        if (cpInfo != null)
            curInfoCP = cpInfo.spawnCrystals.FirstOrDefault(a => a.cellCoords == info.cellCoords);

        if (curInfoCP == null)
        {
            delayCounter = 0;
            curSpawnDelay = info.startDelay;
            spawnedMobsCount = 0;
            totalTimeSinceCreate = 0;
            isWorking = false;
        }
        else
        {
            // isWorking is not set in this branch, so the crystal activates on the first Update in
            // which the restored total time reaches startWorkTime.
            curSpawnDelay = curInfoCP.curSpawnDelay;
            delayCounter = curInfoCP.delayCounter;
            this.GetComponent<MovingTurret>().healthToInitWith = curInfoCP.health;
            spawnedMobsCount = curInfoCP.spawnedMobsCount;
            totalTimeSinceCreate = curInfoCP.totalTimeSinceCreate;
        }
    }

    void Update()
    {
        if (TempLevelController.runtime.isPaused || TempLevelController.runtime.isGameStarted == false)
            return;

        // Time counts only once the next wave reaches startWave, e.g. startWave 3 starts counting
        // when curWave is 2.
        if (info.startWave <= SpawnController.runtime.curWave + 1)
        {
            totalTimeSinceCreate += Time.deltaTime;
        }

        if (isWorking)
        {
            delayCounter += Time.deltaTime;

            if (delayCounter >= curSpawnDelay)
            {
                // Resetting to 0 rather than subtracting the delay drops any overshoot from the
                // last frame.
                delayCounter = 0;

                AddMob(info.enemy.ToString(), spawnNode);
                spawnedMobsCount++;

                // A zero setting skips speed-up and so never reaches modulo by zero. With delay 5,
                // speedUp 1, minDelay 2 and every 3 mobs, the delay falls to 4 after the 3rd mob,
                // then 3, then 2, and stays at the 2 minimum.
                if (info.mobCountToSpeedUp != 0)
                    if (spawnedMobsCount % info.mobCountToSpeedUp == 0)
                    {
                        curSpawnDelay -= info.speedUp;
                        curSpawnDelay = Mathf.Max(curSpawnDelay, info.minDelay);
                    }
            }
        }
        else if (totalTimeSinceCreate >= info.startWorkTime)
        {
            isWorking = true;
            this.GetComponent<MovingTurret>().enabled = true;
            this.GetComponent<MovingTurret>().model.gameObject.SetActive(true);
            this.GetComponent<MovingTurret>().healthbar.gameObject.SetActive(true);
            this.collider.enabled = true;

            // On Level8's tutorial step 0 the first activating crystal opens a tutorial window
            // aimed at itself.
            if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level8 && GameWindow.runtime.tutorialStep == 0)
            {
                GameWindow.runtime.tutorial.ShowTutorWindow("T7_R1", true, TutorialLabelPosition.BottomRigth);
                GameWindow.runtime.tutorial.SetTarget(transform);
            }
        }
    }

    /// <summary>
    /// Loads the enemy prefab by resource path plus enemy name and places it at the origin. The
    /// grid start node is given separately, and reaching the target costs a life through
    /// SpawnController. Each mob is also registered in the level controller's mob list.
    /// </summary>
    public void AddMob(string enemyName, Vector2 startNode)
    {
        GameObject go = Instantiate(Resources.Load(SpawnController.enemiesResourcePath + enemyName)) as GameObject;
        go.transform.position = Vector3.zero;
        go.name = enemyName;
        go.GetComponent<MovingTurret>().startNode = startNode;
        go.GetComponent<MovingObject>().targetReached += SpawnController.runtime.MinusLive;

        TempLevelController.runtime.mobs.Add(go.GetComponent<MovingTurret>());
    }

    void OnDestroy()
    {
        TempLevelController.runtime.spawnCrystals.Remove(this);
    }
}
