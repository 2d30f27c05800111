/*
 * Runs an enemy wave schedule. LoadLevel reads the loaded level's waves and picks a start wave
 * from any selected checkpoint. Update then counts delays to start each wave and to release its
 * packs, one pack list per spawn point, through AddMob. Between waves it shows MonstrRespawn
 * markers at the points the next wave uses and fills them as the countdown runs. MobDeath counts
 * deaths and triggers the win once spawning is over and no enemies remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpawnController : MonoBehaviour
{
    private const int PreviewIndicator = 1;

    public static SpawnController runtime;
    public bool isTest;

    private float _delayLeft;

    //waves
    public List<Wave> waves;
    
    public bool isSpawning = true;
    private float _waveDelay;
    private float _packDelay;
    private int _nextWave;
    private List<int> _nextPack;

    public TextAsset enemies;
    public TextAsset heroes;
    public TextAsset levels;

    public static string enemiesResourcePath = "Prefabs/Enemies/";

    public Transform enemiesParent
    {
        // The object is created lazily as a root object on first use, so its local transform
        // equals its world transform.
        get
        {
            if (_enemiesParent == null)
            {
                _enemiesParent = new GameObject("EnemiesParent").transform;
                _enemiesParent.localPosition = Vector3.zero;
                _enemiesParent.localRotation = Quaternion.identity;
                _enemiesParent.localScale = Vector3.one;
            }

            return _enemiesParent;
        }
    }

    //functions
    private void Awake()
    {
        runtime = this;
    }

    public void Start()
    {
    }

    private bool Isload = false;

    public void LoadLevel()
    {
        // Update does nothing until this flag is set. LoadLevel also clears isSpawning, so nothing
        // spawns until that is set true again.
        Isload = true;
        curCheckpoint = null;
        isSpawning = false;
        StaticLevelInfo levelInfo = Common.getLoadedLevelInfo();
        if (levelInfo == null)
        {
            levelInfo = new StaticLevelInfo();
            levelInfo.levelNum = Common.loadedLevelNum;
            levelInfo.name = Common.loadedLevelNum.ToString();
            levelInfo.mode = Common.selectedLevelModType;
            Common.getLevelsInfoKeeper().levels.Add(levelInfo);
        }
        waves = levelInfo.waves;
        int startWave = 0;
        if (Common.getSelectedCheckpoint() != null)
        {
            startWave = Common.getSelectedCheckpoint().waveNum;
        }

        _curPack = new List<int>();
        _nextPack = new List<int>();
        TempLevelController.runtime.maxWaves = waves.Count;
        // The pack cursors are sized by the start wave's spawn point count. A value of -1 means
        // nothing has spawned yet at that point, and 0 is the index of the next entry.
        for (int i = 0; i < waves[startWave].pointNumbers.Count; i++)
        {
            _curPack.Add(-1);
            _nextPack.Add(0);
        }

        _packDelay = 0;
        _waveDelay = 0;
        // curWave sits one before the first wave to spawn, so the displayed wave number starts at
        // startWave.
        curWave = startWave - 1;
        _nextWave = startWave;
        TempLevelController.runtime.Waves = curWave + 1;
        _delayLeft = waves[_nextWave].delayWave;
        // Removing the handler before adding it keeps SetWaves subscribed only once when LoadLevel
        // runs again.
        GameWindow.loaded -= SetWaves;
        GameWindow.loaded += SetWaves;
        isWaitingStart = false;
        if (isTest)
        {
            // Starting the wave timer two seconds short leaves about two seconds of countdown once
            // spawning runs; for a delay of 15, the timer starts at 13.
            _waveDelay = waves[startWave].delayWave - 2;
        }
        if (Common.getSelectedCheckpoint() != null)
        {
            _waveDelay = waves[startWave].delayWave - 2;
        }

        InitWavesInfo();
        CheckNextWavePoints(startWave);
    }

    private Dictionary<int, int> _wavesCells;

    private void InitWavesInfo()
    {
        // This maps each spawn point number to the index of the first wave that has a non-empty
        // pack there. Waves whose pack and point counts differ are left out.
        _wavesCells = new Dictionary<int, int>();
        for (int i = 0; i < waves.Count; i++)
        {
            if (waves[i].packs.Count == waves[i].pointNumbers.Count)
            {
                for (int j = 0; j < waves[i].packs.Count; j++)
                {
                    Packs pack = waves[i].packs[j];
                    if (pack.packs.Count > 0)
                    {
                        if (!_wavesCells.ContainsKey(waves[i].pointNumbers[j]))
                        {
                            _wavesCells.Add(waves[i].pointNumbers[j], i);
                        }
                    }
                }
            }
        }
    }

    public Checkpoint curCheckpoint;
    public Dictionary<int, MonstrRespawn> NextWaveMonstrRespawnsByPointInd;

    private void CheckNextWavePoints(int waveNum)
    {
        if (waves.Count <= waveNum)
        {
            return;
        }
        List<int> indecies = new List<int>();
        for (int i = 0; i < waves[waveNum].packs.Count; i++)
        {
            Packs pack = waves[waveNum].packs[i];
            if (pack.packs.Count > 0)
            {
                indecies.Add(i);
            }
        }

        foreach (KeyValuePair<int, int> pair in _wavesCells)
        {
            // Only points first used in wave waveNum + 1 get their marker shown. For a point first
            // used in wave 2, waveNum 0 hides it (key 1 > 0), waveNum 1 shows it, and waveNum 2
            // hides it (2 <= 2).
            int key = pair.Value - 1;
            MonstrRespawn monstrRespawn = FillGrid.runtime.grid.GetNodeAt((int)CellController.runtime.enemyCells[pair.Key].x, (int)CellController.runtime.enemyCells[pair.Key].y).nodeCell.monsterRespawn;
            if (key > waveNum || pair.Value <= waveNum)
            {
                monstrRespawn.gameObject.SetActive(false);
                monstrRespawn.SetDefaultView(false);
            }
            else if (key == waveNum)
            {
                FillGrid.runtime.grid.GetNodeAt((int)CellController.runtime.enemyCells[pair.Key].x, (int)CellController.runtime.enemyCells[pair.Key].y).nodeCell.monsterRespawn.gameObject.SetActive(true);
                monstrRespawn.SetDefaultView(true);
            }
        }
                // This is rebuilt on each call, and Update uses it to show and fill the markers of
                // the upcoming wave.
                NextWaveMonstrRespawnsByPointInd = new Dictionary<int, MonstrRespawn>();
                // The point number of pack indecies[i] chooses the enemy cell. The loop stops at
                // the number of enemy cells.
                for (int i = 0; i < indecies.Count; i++)
        {
            if (i >= CellController.runtime.enemyCells.Count)
            {
                break;
            }
                        int point = waves[waveNum].pointNumbers[indecies[i]];
                        MonstrRespawn monstrRespawn = FillGrid.runtime.grid.GetNodeAt((int)CellController.runtime.enemyCells[point].x, (int)CellController.runtime.enemyCells[point].y).nodeCell.monsterRespawn;
    
            monstrRespawn.gameObject.SetActive(true);
            // Each flag tells the marker whether the pack holds at least one enemy type from
            // Common's flying, foot, boss or bomb lists.
            monstrRespawn.SetIcons(waves[waveNum].packs[indecies[i]].packs.Any(a => Common.flyEnemies.Any(b => b == a.enemyType)),
                waves[waveNum].packs[indecies[i]].packs.Any(a => Common.footEnemies.Any(b => b == a.enemyType)),
                waves[waveNum].packs[indecies[i]].packs.Any(a => Common.bossEnemies.Any(b => b == a.enemyType)),
                waves[waveNum].packs[indecies[i]].packs.Any(a => Common.bombEnemies.Any(b => b == a.enemyType)));
                         
                        NextWaveMonstrRespawnsByPointInd.Add(point, monstrRespawn);
        }
    }

    private void SetWaves()
    {
        // This only acts while waiting for the start: it then unsubscribes from GameWindow.loaded
        // and clears the wait flag.
        if (isWaitingStart)
        {
            GameWindow.loaded -= SetWaves;
            isWaitingStart = false;
        }
    }

    public void StopSpawning()
    {
        isSpawning = false;
    }

    public void SpawnNextWave()
    {
        // Setting the timer to the full delay lets the next Update start that wave at once,
        // provided no wave is still spawning.
        _waveDelay = waves[_nextWave].delayWave;
    }

    private void Update()
    {
        if (!Isload)
            return;

        if (isWaitingStart || Time.timeScale == 0)
            return;

        if (isSpawning)
        {
            // A wave starts once its delay has passed since the previous wave began, because
            // _waveDelay is reset to 0 at each wave start. It also waits until the previous wave
            // has released all its packs.
            if (_nextWave < waves.Count && _waveDelay >= waves[_nextWave].delayWave && !_isWaveSpawning)
            {
                for (int i = 0; i < _nextPack.Count; i++)
                {
                    _nextPack[i] = 0;
                }
                SoundConstructor.runtime.SoundPlay("StartWave");
                _packDelay = 0;
                curWave = _nextWave;
                TempLevelController.runtime.Waves = curWave + 1;
                _waveDelay = 0;
                _isWaveSpawning = true;
                SetWaves();
                // Markers are prepared for the wave after this one, and a temporary checkpoint is
                // taken as each wave begins.
                CheckNextWavePoints(_nextWave + 1);
                curCheckpoint = CheckpointsKeeper.createCheckpoint("#temp");
            }

            if (curWave != -1 && _isWaveSpawning)
            {
                for (int i = 0; i < _nextPack.Count; i++)
                {
                    // delayPack is measured from the wave's start, and at most one entry per spawn
                    // point is released per frame. With delays 0, 2 and 2 at one point, the first
                    // spawns at once and the other two spawn on consecutive frames after 2
                    // seconds.
                    if (waves[curWave].packs.Count > i && _nextPack[i] < waves[curWave].packs[i].packs.Count &&
                        _packDelay >= waves[curWave].packs[i].packs[_nextPack[i]].delayPack)
                    {
                        _curPack[i] = _nextPack[i];
                        _nextPack[i] += 1;
                        AddMob(waves[curWave].packs[i].packs[_curPack[i]].enemyType.ToString(), waves[curWave].pointNumbers[i]);
                    }
                }

                // The wave stays active while any spawn point still has unreleased entries. Once
                // all are out, the cursors are resized for the next wave's points, or spawning
                // ends after the last wave.
                _isWaveSpawning = false;
                for (int i = 0; i < _nextPack.Count; i++)
                {
                    if (waves[curWave].packs.Count > i && _nextPack[i] != waves[curWave].packs[i].packs.Count)
                    {
                        _isWaveSpawning = true;
                    }
                }

                if (!_isWaveSpawning)
                {
                    _nextWave += 1;
                    if (_nextWave >= waves.Count)
                    {
                        isSpawning = false;
                    }
                    else
                    {
                        _curPack.Clear();
                        _nextPack.Clear();
                        for (int i = 0; i < waves[_nextWave].pointNumbers.Count; i++)
                        {
                            _curPack.Add(-1);
                            _nextPack.Add(0);
                        }
                    }
                }
            }

            // The wave timer advances on every unpaused frame while spawning, but the pack timer
            // advances only while a wave is releasing enemies.
            _waveDelay += Time.deltaTime;

            if (_isWaveSpawning)
            {
                _packDelay += Time.deltaTime;
            }

            // While a wave is releasing, curWave equals _nextWave, so the markers stay hidden.
            // They appear once its packs are all out and another wave remains.
            if (curWave != waves.Count - 1 && curWave != _nextWave)
            {
                foreach(MonstrRespawn monstrRespawn in NextWaveMonstrRespawnsByPointInd.Values) {
                    if (!monstrRespawn.gameObject.activeSelf)
                    {
                        SoundConstructor.runtime.SoundPlay("WavePrestart");
                        monstrRespawn.gameObject.SetActive(true);
                        if (_nextWave < waves.Count)
                        {
                            _delayLeft = waves[_nextWave].delayWave - _waveDelay;
                        }
                    }

                    // The marker fills with the share of the gap already passed: with a delay of
                    // 20 and 5 seconds since the last wave began, fillAmount is 0.25.
                    monstrRespawn.sprite_fill.fillAmount = _waveDelay / waves[_nextWave].delayWave;
                }
            }
            else
            {
                foreach (MonstrRespawn monstrRespawn in NextWaveMonstrRespawnsByPointInd.Values)
                {
                    monstrRespawn.gameObject.SetActive(false);
                }
            }
        }
    }

    bool secondTutorialTrapTipShowed = false;

    public void AddMob(string enemyName, int startNode)
    {
        // The prefab is found by enemy name under enemiesResourcePath, and startNode indexes
        // CellController.runtime.enemyCells to give the mob its start node.
        GameObject turCur = Instantiate(Resources.Load(enemiesResourcePath + enemyName), enemiesParent.position, new Quaternion()) as GameObject;
        turCur.transform.position = Vector3.zero;
        turCur.name = enemyName;
        turCur.GetComponent<MovingTurret>().deathEvent += MobDeath;
        turCur.GetComponent<MovingTurret>().startNode = CellController.runtime.enemyCells[startNode];
        turCur.GetComponent<MovingObject>().targetReached += MinusLive;
        turCur.transform.parent = enemiesParent;
        TempLevelController.runtime.mobs.Add(turCur.GetComponent<MovingTurret>());
        _allQuantity += 1;
        currentQuantity += 1;
    }

    public void MinusLive(MovingTurret turret)
    {
        TempLevelController.runtime.MinusLive(turret.liveDamagePrice);
        MinusLiveEffectController.CreateEffectForGameObject(turret.transform.position, turret.liveDamagePrice);
    }

    public int experienceGained;

    public void MobDeath(MovingTurret turret, bool isSuicide)
    {
        TempLevelController.runtime.mobs.Remove(turret);
        // _allQuantity drops only for suicides, while currentQuantity drops for every death.
        if (isSuicide)
        {
            _allQuantity -= 1;
        }
        currentQuantity -= 1;
        // A win needs both no live enemies and finished spawning, and the WinGame coroutine shows
        // it three seconds later.
        if (currentQuantity == 0 && isSpawning == false)
        {
            StartCoroutine("WinGame");
        }
    }

    IEnumerator WinGame()
    {
        yield return new WaitForSeconds(3.0f);
        GameWindow.runtime.WinGame();
    }

    private int _allQuantity = 0;
    public int currentQuantity = 0;

    void OnDestroy()
    {
        // Unsubscribing and clearing the static reference keep the static event and runtime from
        // pointing at a destroyed object.
        GameWindow.loaded -= SetWaves;
        runtime = null;
    }

    public bool isWaitingStart;

    public int curWave;
    private List<int> _curPack;
    private bool _newPack;

    private bool _isWaveSpawning;

    private Transform _enemiesParent;
}
