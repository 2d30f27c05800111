/*
 * Handles a tank's death in two roles. On the tank, each AddMobsForTank variant hides one Mobs
 * entry and spawns a copy of Inst at the tank, giving it the grid cell of the parent MovingObject
 * as deathCell. On that copy, AddRunMob spawns a GoblinLancer at deathCell and destroys itself.
 * AddMob loads the enemy prefab, wires its death and target-reached events to SpawnController, and
 * parents it under the enemies parent. It then registers the mob with TempLevelController and
 * plays goblin_down.
 */
using UnityEngine;

public class TankDeath : MonoBehaviour {

    public GameObject[] Mobs;

    public Vector2 deathCell;
    public Transform Inst;

    public void AddMobsForTank()
    {
        Mobs[0].SetActive(false);
        AnimMobUp();
    }

    public void AddMobsForTank2()
    {
        Mobs[1].SetActive(false);
        AnimMobUp();
    }

    public void AddMobsForTank3()
    {
        Mobs[2].SetActive(false);
        AnimMobUp();
    }

    void AnimMobUp()
    {
        Transform drop;
        drop = Instantiate(Inst, this.transform.position, this.transform.rotation) as Transform;
        var mover = this.transform.parent.gameObject.GetComponent<MovingObject>();
        // Without a MovingObject on the parent, the spawned copy keeps its default deathCell.
        if (mover == null)
        {
            return;
        }
        Cell _cell = mover.CurrentCell;
        drop.gameObject.GetComponent<TankDeath>().deathCell = new Vector2(_cell.node.x, _cell.node.y);
    }

    public void AddRunMob() {
        AddMob("GoblinLancer", deathCell);
        Destroy(this.gameObject);
    }

    public void AddMob(string enemyName, Vector2 startNode) {
        GameObject newMob = Instantiate(Resources.Load(SpawnController.enemiesResourcePath + enemyName), SpawnController.runtime.enemiesParent.position, new Quaternion()) as GameObject;
        // The spawn point passed to Instantiate is replaced by the world origin; the mob's start
        // is carried by startNode.
        newMob.transform.position = Vector3.zero;
        newMob.name = enemyName;
        newMob.GetComponent<MovingTurret>().deathEvent += SpawnController.runtime.MobDeath;
        newMob.GetComponent<MovingTurret>().startNode = startNode;
        newMob.GetComponent<MovingObject>().targetReached += SpawnController.runtime.MinusLive;
        newMob.transform.parent = SpawnController.runtime.enemiesParent;
        TempLevelController.runtime.mobs.Add(newMob.GetComponent<MovingTurret>());
        newMob.GetComponent<AnimationController>().PlayAnimation("goblin_down");
    }
}
