/*
 * Turns touch events from SingleTouchController into game actions. A touch can pick up a hero,
 * drag a red line from it and, on release, send the hero to a cell or an enemy. A tap on a cell
 * instead opens trap, platform, gate or kick-cell menus. Start subscribes the four handlers.
 * AddTouchObject fills dictionaries keyed by touch id, TouchMoved and Update draw tubes from them,
 * and TouchEnded or TouchEndedNonMoved finish the gesture through RemoveTouchedObj, which clears
 * that id and shifts higher ids down by one.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchHandler : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake and cleared in OnDestroy, so other scripts reach the live handler through
	/// it only while it exists.
	/// </summary>
	public static TouchHandler runtime ;
	/// <summary>
	/// World position of each held hero at the moment its touch grabbed it, keyed by touch id;
	/// TouchMoved draws its line from here.
	/// </summary>
	public Dictionary<int, Vector3> startPositions = new Dictionary<int, Vector3>();
	/// <summary>
	/// Hero held by each touch id. The same key indexes tubes, so an id must stay below
	/// tubes.Length.
	/// </summary>
	public Dictionary<int, MovingObject> touchedObjects = new Dictionary<int, MovingObject>();
    /// <summary>
    /// The held hero's own range object, shown on pickup; RemoveTouchedObj only deactivates it
    /// because it belongs to the hero's MovingTurret.
    /// </summary>
    private Dictionary<int, Transform> selectionHeroObjects = new Dictionary<int, Transform>();
    /// <summary>
    /// Instantiated marker under whatever the dragged touch hovers (an enemy, or another hero for a
    /// Cleric); RemoveTouchedObj and TouchMoved destroy it rather than hide it.
    /// </summary>
    private Dictionary<int, Transform> selectionEnemyObjects = new Dictionary<int, Transform>();
    /// <summary>
    /// One line renderer per touch id, drawn from a held hero towards the finger.
    /// </summary>
    public TubeRenderer[] tubes;
    public Transform selectionHeroPrefab;
    public Transform selectionEnemyPrefab;
    [HideInInspector]
    public bool isChooseKickCell = false;
    /// <summary>
    /// Set to false when a touch lands again on the hero it already holds; TouchEndedNonMoved reads
    /// it to drop that hold and then resets it to true.
    /// </summary>
    private bool touchBeginnedAtMovingTurret = true;
	
	void Awake()
	{
		runtime = this;
	}
	// Use this for initialization
	void Start ()
	{
        // Subscribing in Start relies on SingleTouchController.runtime already being assigned by
        // the time this runs.
        SingleTouchController.runtime.event_objectTouch += AddTouchObject;
        SingleTouchController.runtime.event_touchEnded += TouchEnded;
        SingleTouchController.runtime.event_touchEnded_nonMoved += TouchEndedNonMoved;
        SingleTouchController.runtime.event_touchMoved += TouchMoved;
	}
	
    void OnDestroy()
    {
		runtime = null;
	}

    /// <summary>
    /// Receives the objects under a touch and acts on obj[0] only. Branches are tried in order: a
    /// hero is picked up; with a hero held, any other object becomes its destination cell;
    /// otherwise a non-Trap, non-Wall object is handled as a cell tap; anything else clears the id.
    /// </summary>
    public void AddTouchObject(SingleTouchController sender, ITouchableObject[] obj, TouchPhase phase, int touchId)
    {    
		if(obj == null || obj.Length == 0)
		{
			RemoveTouchedObj(touchId);
			return;
		}
        
        // With more than one finger down, touches on objects are ignored and held state is left as
        // it is.
        if(SingleTouchController.runtime.touchCount > 1)
            return;

		Transform curTransform = ((TouchableObject)obj[0]).transform;
		
		if(curTransform.getInterfaceComponent<MovingObject>() != null)
		{
            GameWindow.runtime.CloseTrapMenu();
            // Touching an enemy drops whatever hero this touch id held.
            if(LayerMask.LayerToName(curTransform.gameObject.layer) == "Enemy")
            {                
                RemoveTouchedObj(touchId);
                return;
            }

            // With heroes inactive the touch is neither selected nor cleared.
            if(RuntimeGDK.runtime.isHeroesActive == false)
                return;            

			// A hero already held by any touch id is not added twice. If this id held a different
			// hero, that hero's target is cleared and its entries removed before the new hero
			// takes the slot.
			if(!touchedObjects.ContainsValue(curTransform.getInterfaceComponent<MovingObject>()))
            {
                if (touchedObjects.ContainsKey(touchId))
                {
                    touchedObjects[touchId].NullTarget();
                    RemoveTouchedObj(touchId);
                }
                touchedObjects.Add(touchId, curTransform.getInterfaceComponent<MovingObject>());
                startPositions.Add(touchId, curTransform.position);
                selectionHeroObjects.Add(touchId, AddSelection(curTransform));
            }
            else if (touchedObjects[touchId] == curTransform.getInterfaceComponent<MovingObject>())
            {
                touchBeginnedAtMovingTurret = false;
            }			
		}
		else if(touchedObjects.ContainsKey(touchId))
		{
            GameWindow.runtime.CloseTrapMenu();
            // Sends the held hero to the Cell component of the touched object and releases the
            // hold.
            touchedObjects[touchId].SetTarget(((TouchableObject)obj[0]).transform.getInterfaceComponent<Cell>(), true);
			RemoveTouchedObj(touchId);
		}
		else if (LayerMask.LayerToName(curTransform.gameObject.layer) != "Trap" && LayerMask.LayerToName(curTransform.gameObject.layer) != "Wall")
		{			
            Cell cell = ((TouchableObject)obj[0]).transform.getInterfaceComponent<Cell>();
            // Kick-cell editing consumes the tap: every path here ends by releasing the id and
            // returning.
            if (isChooseKickCell)
            {                
                if(KickTrap.curTrapCell.kickCells.Contains(cell))
                {                    
                    KickTypes kType = KickTrap.curTrapCell.kickTypes[KickTrap.curTrapCell.kickCells.IndexOf(cell)];
                    int kTypeInt = (int)kType;
                    Material mat = null;
                    // In platform mode each tap cycles the tapped kick cell's type by its int
                    // value and recolours it; for example the value 2 wraps to 0. Base uses
                    // startMaterial, Open pathMaterial and Closed targetMaterial.
                    if (TempLevelController.runtime.tapForPlatform)
                    {                        
                        kTypeInt++;
                        if (kTypeInt > 2)
                            kTypeInt = 0;

                        kType = (KickTypes)kTypeInt;
                        KickTrap.curTrapCell.kickTypes[KickTrap.curTrapCell.kickCells.IndexOf(cell)] = kType;

                        switch (kType)
                        {
                            case KickTypes.Base:
                                mat = CellController.runtime.startMaterial;
                                break;
                            case KickTypes.Open:
                                mat = CellController.runtime.pathMaterial;
                                break;
                            case KickTypes.Closed:
                                mat = CellController.runtime.targetMaterial;
                                break;
                        }
                        cell.renderer.sharedMaterial = mat;
                    }
                    else
                    {
                        // Outside platform mode only Open cells react. The tapped cell becomes the
                        // single Base, and every other Base cell reverts to Open with
                        // pathMaterial; tapping Closed or Base only releases the id.
                        switch (kType)
                        {
                            case KickTypes.Closed:
                                RemoveTouchedObj(touchId);
                                return;
                            case KickTypes.Base:
                                RemoveTouchedObj(touchId);
                                return;
                            case KickTypes.Open:
                                for (int i = 0; i < KickTrap.curTrapCell.kickTypes.Count; i++)
                                {
                                    if (KickTrap.curTrapCell.kickTypes[i] == KickTypes.Base)
                                    {
                                        KickTrap.curTrapCell.kickTypes[i] = KickTypes.Open;
                                        KickTrap.curTrapCell.kickCells[i].renderer.sharedMaterial = CellController.runtime.pathMaterial;
                                    }
                                }
                                KickTrap.curTrapCell.kickTypes[KickTrap.curTrapCell.kickCells.IndexOf(cell)] = KickTypes.Base;
                                cell.renderer.sharedMaterial = CellController.runtime.startMaterial;
                                break;
                        }
                    }
                }
                else
                {
                    // A tap outside the trap's kick cells closes the menu and hides them, while
                    // isChooseKickCell keeps its value.
                    GameWindow.runtime.CloseTrapMenu();
                    KickTrap.HideCells();
                }
                RemoveTouchedObj(touchId);
                return;
            }
            // Trap-tap mode: the tapped cell selects, deselects, or opens a gate menu.
            if(TempLevelController.runtime.tapForTrap)
            {
                if (RuntimeGDK.runtime.isTrapsActive == false)
                    return;
                
                // Without a platform, and unless the level reports free space, only cells with an
                // active trap respond; other taps close the menu and release the id.
                if(cell.trapPlatform == null && (TempLevelController.runtime.isFreeSpace == false))
                {
                    if (cell.trap == null || (cell.trap.activeSelf == false))
                    {
                        GameWindow.runtime.CloseTrapMenu();
                        RemoveTouchedObj(touchId);
                        return;
                    }
                }
                // Tapping the chosen cell again deselects it and closes the menu.
                if (cell.IsChosen)
                {
                    cell.IsChosen = false;
                    cell.renderer.enabled = false;
                    GameWindow.runtime.CloseTrapMenu();
                    KickTrap.HideCells();
                }
                else if(cell.trap != null && cell.trap.GetComponent<Gate>() != null)
                {
                    if (RuntimeGDK.runtime.isGatesActive)
                    {
                        // The gate game menu opens only for gates active on the level; the editor
                        // menu opens either way.
                        if (cell.trap.GetComponent<Gate>().isActiveOnLevel)
                            GameWindow.runtime.OpenGateGameMenu(cell.trap.transform);
                        GameWindow.runtime.OpenGateEditorMenu(cell.trap.transform);
                    }
                }
                else
                {
                    // A cell with an inactive platform and no trap is ignored; this return skips
                    // the RemoveTouchedObj call at the end.
                    if ((cell.trapPlatform != null) && (cell.trapPlatform.activeSelf == false) && (cell.trap == null))
                        return;

                    cell.IsChosen = true;
                    cell.renderer.enabled = true;
                    // Unhighlights the previously chosen cell so that, apart from a repeat tap on
                    // the same cell, only the new one is highlighted.
                    if (GameWindow.runtime.chosenCellForTrap != null)
                    {
                        if (GameWindow.runtime.chosenCellForTrap != cell)
                        {
                            GameWindow.runtime.chosenCellForTrap.IsChosen = false;
                            GameWindow.runtime.chosenCellForTrap.renderer.enabled = false;
                        }
                    }
                    
                    GameWindow.runtime.ShowTraps(cell);
                }
            }
            else if (TempLevelController.runtime.tapForPlatform)
            {
                if(cell.IsChosen)
                {
                    cell.IsChosen = false;
                    cell.renderer.enabled = false;
                    GameWindow.runtime.CloseTrapMenu();
                    KickTrap.HideCells();
                }
                else if(cell.trapPlatform != null)
                {
                    isChooseKickCell = false;
                    GameWindow.runtime.ShowPlatforms(cell);
                }
                else if(cell.trap != null && cell.trap.GetComponent<Gate>() != null && RuntimeGDK.runtime.isGatesActive)
                {
                    if (cell.trap.GetComponent<Gate>().isActiveOnLevel)
                        GameWindow.runtime.OpenGateGameMenu(cell.trap.transform);
                    GameWindow.runtime.OpenGateEditorMenu(cell.trap.transform);
                }
                else
                {
                    cell.IsChosen = true;
                    cell.renderer.enabled = true;
                    if (GameWindow.runtime.chosenCellForTrap != null)
                    {
                        if (GameWindow.runtime.chosenCellForTrap != cell)
                        {
                            GameWindow.runtime.chosenCellForTrap.IsChosen = false;
                            GameWindow.runtime.chosenCellForTrap.renderer.enabled = false;
                        }
                    }
                    GameWindow.runtime.ShowPlatforms(cell);
                }
            }
			// Every cell tap that reaches here releases the touch id, whichever branch ran.
			RemoveTouchedObj(touchId);			
		}
        else
        {
            RemoveTouchedObj(touchId);
            GameWindow.runtime.CloseTrapMenu();
        }
    }
    
    /// <summary>
    /// Resolves a release by probing what lies under the finger in the order Hero, Enemy, Cell.
    /// </summary>
    public void TouchEnded(SingleTouchController sender, SingleTouchEventArgs args)
    {
        // In the level 1 tutorial, releasing a held hero at step 9 advances the tutorial, whatever
        // the touch ends on.
        if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level1)
        {
            if (GameWindow.runtime.tutorialStep == 9)
            {
                if (touchedObjects.ContainsKey(args.id))
                    GameWindow.runtime.tutorial.Next();
            }
        }
        
        ITouchableObject[] otherObj = SingleTouchController.getObjectUnderTouchByLayer(args.curTouchPos, LayerMask.NameToLayer("Hero"));
        
        // Releasing over any hero returns without releasing the id, so the held hero and its line
        // stay.
        if((otherObj != null) && (otherObj.Length > 0))
        {
            return;
        }

        otherObj = SingleTouchController.getObjectUnderTouchByLayer(args.curTouchPos, LayerMask.NameToLayer("Enemy"));
		
		if(otherObj != null && otherObj.Length != 0)
		{
            TouchableObject enemy = ((TouchableObject)SingleTouchController.getObjectUnderTouchByLayer(args.curTouchPos, LayerMask.NameToLayer("Enemy"))[0]);            
			if(touchedObjects.ContainsKey(args.id))
			{
				touchedObjects[args.id].NullTarget();
				// An attack on the enemy is tried first; when SetAttackTarget returns false the
				// hero is sent towards the enemy instead.
				if (!touchedObjects[args.id].GetComponent<MovingTurret>().SetAttackTarget(enemy.GetComponent<MovingTurret>()))
					touchedObjects[args.id].SetTarget(enemy.GetComponent<MovingTurret>());

                RemoveTouchedObj(args.id);
			}
		}
		else
		{			
			otherObj = SingleTouchController.getObjectUnderTouchByLayer(args.curTouchPos, LayerMask.NameToLayer("Cell"));
		
			if(otherObj != null)
			{
                TouchableObject cellObj = ((TouchableObject)SingleTouchController.getObjectUnderTouchByLayer(args.curTouchPos, LayerMask.NameToLayer("Cell"))[0]);
                
                Cell cell = cellObj.transform.getInterfaceComponent<Cell>();
				if(touchedObjects.ContainsKey(args.id))
				{
					// Clears the movement, AttackController and turret targets so the player's
					// cell takes over; isCellSetByPlayer records that the player chose it.
					touchedObjects[args.id].NullTarget();
                    touchedObjects[args.id].GetComponent<AttackController>().NullTarget();
                    touchedObjects[args.id].SetTarget(cell, true);
                    touchedObjects[args.id].GetComponent<MovingTurret>().target = null;
                    touchedObjects[args.id].isCellSetByPlayer = true;
				}

                RemoveTouchedObj(args.id);
			}
            else
            {
                // Released over nothing hit by the probes: all tubes are hidden, not only this
                // id's.
                foreach (TubeRenderer t in tubes)
                {
                    t.gameObject.SetActive(false);
                }
                RemoveTouchedObj(args.id);
            }
		}		
    }
	
	/// <summary>
	/// Creates a marker as a child of target, placed 0.1 above the target's local origin.
	/// </summary>
	private Transform AddSelection(Transform prefab, Transform target)
	{
		Transform selection = Instantiate(prefab) as Transform;
		selection.transform.parent = target;
		selection.transform.localPosition = Vector3.zero + new Vector3(0, 0.1f, 0);
		return selection;
	}

    /// <summary>
    /// Creates nothing: it shows and returns the hero's MovingTurret range, which is why
    /// RemoveTouchedObj deactivates rather than destroys this selection.
    /// </summary>
    private Transform AddSelection(Transform target)
    {        
        target.GetComponent<MovingTurret>().range.gameObject.SetActive(true);         
        return target.GetComponent<MovingTurret>().range;
    }
	
	/// <summary>
	/// Ends a touch id: hides its range, destroys its hover marker, drops its entries and hides the
	/// tube at Input.touchCount - 1 (tubes[0] while one finger is down). It then moves the entries
	/// of id+1 to id and of id+2 to id+1, in that order so each target key is free. Example:
	/// removing id 0 while id 1 holds a hero moves that hero to key 0.
	/// </summary>
	private void RemoveTouchedObj(int id)
	{
        if (selectionHeroObjects.ContainsKey(id))
        {
            selectionHeroObjects[id].gameObject.SetActive(false);
            selectionHeroObjects.Remove(id);
        }
        if (selectionEnemyObjects.ContainsKey(id))
        {
            if (selectionEnemyObjects[id] != null)
                GameObject.Destroy(selectionEnemyObjects[id].gameObject);
            selectionEnemyObjects.Remove(id);
        }

        touchedObjects.Remove(id);
		startPositions.Remove(id);

        tubes[Input.touchCount - 1].gameObject.SetActive(false);

		for (int i = 1; i < 3; i++)
		{
			if(touchedObjects.ContainsKey(id + i))
			{
				touchedObjects.Add(id + i - 1, touchedObjects[id + i]);
				touchedObjects.Remove(id + i);
			}
			if(startPositions.ContainsKey(id + i))
			{
				startPositions.Add(id + i - 1, startPositions[id + i]);
				startPositions.Remove(id + i);
			}
			if(selectionHeroObjects.ContainsKey(id + i))
			{
                selectionHeroObjects.Add(id + i - 1, selectionHeroObjects[id + i]);
                selectionHeroObjects.Remove(id + i);
			}
			if(selectionEnemyObjects.ContainsKey(id + i))
			{
                selectionEnemyObjects.Add(id + i - 1, selectionEnemyObjects[id + i]);
                selectionEnemyObjects.Remove(id + i);
			}
		}
	}

    /// <summary>
    /// Handles a release without movement. If the touch had tapped the hero it already held, the
    /// hold is dropped, so a second tap toggles selection off. The flag is reset on every call.
    /// </summary>
    public void TouchEndedNonMoved(SingleTouchController sender, SingleTouchEventArgs args)
    {
        ITouchableObject[] heroObj = SingleTouchController.getObjectUnderTouchByLayer(args.curTouchPos, LayerMask.NameToLayer("Hero"));

        if ((heroObj != null) && (heroObj.Length > 0))
        {
            TouchableObject hero = ((TouchableObject)SingleTouchController.getObjectUnderTouchByLayer(args.curTouchPos, LayerMask.NameToLayer("Hero"))[0]);
            if (touchedObjects.ContainsKey(args.id))
            {
                if ((hero == null) || ((!touchBeginnedAtMovingTurret)))
                {
                    RemoveTouchedObj(args.id);
                    touchBeginnedAtMovingTurret = true;
                    return;
                }
            }
        }
        touchBeginnedAtMovingTurret = true;
    }
	
	/// <summary>
	/// While a hero is held, draws a red line from its start position to the finger's world point.
	/// It also keeps a marker under the hovered target: enemies for most heroes, other heroes for a
	/// Cleric.
	/// </summary>
	public void TouchMoved(SingleTouchController sender, SingleTouchEventArgs args)
    {
        if (touchedObjects.ContainsKey(args.id))
        {
            if (!tubes[args.id].gameObject.activeSelf)
                tubes[args.id].gameObject.SetActive(true);

            List<Vector3> points = new List<Vector3> {startPositions[args.id], CameraController.getWorldPoint(args.curTouchPos)};

            tubes[args.id].SetPoints(points, 2, Color.red);

            if (touchedObjects[args.id].name != "Cleric")
            {

                ITouchableObject[] enemyObj = SingleTouchController.getObjectUnderTouchByLayer(args.curTouchPos, LayerMask.NameToLayer("Enemy"));

                // A marker is added once per id and removed only when nothing on the probed layer
                // is under the finger, so moving straight from one enemy to another keeps the
                // first marker.
                if (!selectionEnemyObjects.ContainsKey(args.id) && enemyObj != null && enemyObj.Length > 0)
                {                    
                    selectionEnemyObjects.Add(args.id, AddSelection(selectionEnemyPrefab, ((TouchableObject)enemyObj[0]).transform));
                }
                else if (selectionEnemyObjects.ContainsKey(args.id))
                {
                    if (enemyObj == null || enemyObj.Length == 0)
                    {
                        if (selectionEnemyObjects[args.id] != null)
                            GameObject.Destroy(selectionEnemyObjects[args.id].gameObject);
                        selectionEnemyObjects.Remove(args.id);
                    }
                }
            }
            else
            {
                ITouchableObject[] heroObj = SingleTouchController.getObjectUnderTouchByLayer(args.curTouchPos, LayerMask.NameToLayer("Hero"));

                // The Cleric's own transform is excluded so it cannot mark itself.
                if (!selectionEnemyObjects.ContainsKey(args.id) && heroObj != null && heroObj.Length > 0 && ((TouchableObject)heroObj[0]).transform != touchedObjects[args.id].transform)
                {
                    selectionEnemyObjects.Add(args.id, AddSelection(selectionHeroPrefab, ((TouchableObject)heroObj[0]).transform));
                }
                else if (selectionEnemyObjects.ContainsKey(args.id))
                {
                    if (heroObj == null || heroObj.Length == 0)
                    {
                        if (selectionEnemyObjects[args.id] != null)
                            GameObject.Destroy(selectionEnemyObjects[args.id].gameObject);
                        selectionEnemyObjects.Remove(args.id);
                    }
                }
            }

            ITouchableObject[] cellObj = SingleTouchController.getObjectUnderTouchByLayer(args.curTouchPos, LayerMask.NameToLayer("Cell"));

            // Leaving all cells hides every tube; the next move over a cell reactivates this id's
            // tube.
            if (cellObj == null)
            {
                foreach (TubeRenderer t in tubes)
                {
                    t.gameObject.SetActive(false);
                }
            }
        }
	}

	/// <summary>
	/// Each frame redraws every held hero's line from the hero's current position. The line
	/// therefore follows a moving hero, while TouchMoved draws from the fixed start position.
	/// </summary>
	void Update()
	{
        foreach (KeyValuePair<int, MovingObject> mo in touchedObjects)
        {

            // A destroyed hero, or an entry whose key has no current touch position, is skipped;
            // the later entries are still redrawn.
            if(mo.Value == null || SingleTouchController.runtime.curTouchPos.Count <= mo.Key)
            {
                continue;
            }
            List<Vector3> points = new List<Vector3> { mo.Value.transform.position, CameraController.getWorldPoint(SingleTouchController.runtime.curTouchPos[mo.Key]) };

            tubes[mo.Key].SetPoints(points, 2, Color.red);
        }

	}
}
