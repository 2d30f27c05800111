/*
 * Moves a MovingTurret across the cell grid. SetTarget asks the jump point search for a route,
 * expands the jump points into every cell on the way with getPath, and aims the unit at the second
 * cell. Each frame Update translates the unit, finds the cell under it by a downward raycast and
 * keeps CurrentCell and the cells' containedTurrets lists in step. When it enters nextCell,
 * NextCell aims it at the following cell, or starts centering at the end of the path, and
 * centering finishes in StopMoving. A passability change only raises isForceRecalcPath, and a
 * moving unit re-plans from that flag in Update or NextCell; Throw flies the unit straight to a
 * cell, then re-plans to finish.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class MovingObject : BaseObject
{
    /// <summary>
    /// Origin of the current path; SetTarget resets it to CurrentCell before every search.
    /// </summary>
    private Cell start;
    /// <summary>
    /// Destination that RenewWay and a landing throw re-plan to; a blocked destination may be
    /// replaced by the nearest reachable cell.
    /// </summary>
    public Cell finish;
    /// <summary>
    /// Cell found under the unit on the previous moving frame, used to detect entering a new cell.
    /// </summary>
    private Cell prevCell;
    /// <summary>
    /// Landing cell of the current throw; the flight ends when the raycast hits it.
    /// </summary>
    private Cell flyCell;
    /// <summary>
    /// Path cell the unit is heading for; reaching it triggers NextCell.
    /// </summary>
    [NonSerialized] public Cell nextCell;
    private Cell _currentCell;
    private bool _isCentering;
    private bool _isPointsFound;
    private bool _isMoving;

    public bool isCanFly = false;
    public bool isThrowed = false;
    public bool isCellSetByPlayer = false;
    [NonSerialized] public bool isChosen;

    public float speed;
    public float initialSpeed;

    private JumpPointSearch jps;

    /// <summary>
    /// Every cell of the planned route in order, where index 0 is the cell the unit stood on when
    /// planning.
    /// </summary>
    private List<Cell> allWayCells = new List<Cell>();

    /// <summary>
    /// Guards centering so StopMoving runs once per stop and not on every later frame.
    /// </summary>
    private bool isCentered = true;
    /// <summary>
    /// Holds -1 until ObjectChosen stores a touch index.
    /// </summary>
    [NonSerialized] public int touchNumber = -1;

    /// <summary>
    /// Unit direction toward nextCell, flattened to the unit's own height; centering keeps moving
    /// along it.
    /// </summary>
    private Vector3 normalizedMoveVector = Vector3.zero;
    private Vector3 throwVec = Vector3.zero;

    /// <summary>
    /// Turret being followed, whose cell changes re-plan this unit through event_changeCell.
    /// </summary>
    private MovingTurret target;
    MovingTurret thisTurret;

    public delegate void MoveDelegate(Vector3 target);

    public MoveDelegate startMove;
    public MoveDelegate endMove;

    public delegate void ChangeCell(MovingTurret mt);

    public delegate void TargetReachedDelegate(MovingTurret turret);

    public event ChangeCell event_changeCell;
    public TargetReachedDelegate targetReached;

    public bool isForceRecalcPath = false;

    public int num;

    public bool isAutoOpenGates = false;

	public bool Block;

	bool gateIsClose;

	/// <summary>
	/// Set by Throw to the distance to the landing cell, so the flight takes about one second: a
	/// cell 6 units away is flown at 6 units per second.
	/// </summary>
	private float throwSpeed;

	public Cell CurrentCell
    {
        get { return _currentCell; }
        // Keeps the containedTurrets lists in step: leaves the old cell's list and joins the new
        // one's without adding a second entry.
        set
        {
            if (_currentCell != null)
            {
                _currentCell.containedTurrets.Remove(thisTurret);
            }
            _currentCell = value;
            if (_currentCell != null
                && !CurrentCell.containedTurrets.Contains(thisTurret))
                _currentCell.containedTurrets.Add(thisTurret);
        }
    }

    private bool isCentering
    {
        get { return _isCentering; }
        set { _isCentering = value; }
    }

    private bool isPointsFound
    {
        get { return _isPointsFound; }
        set { _isPointsFound = value; }
    }

    public bool isMoving
        {
            get { return _isMoving; }
            set { _isMoving = value; }
        }

    void Awake() {
        thisTurret = GetComponent<MovingTurret>();
        isForceRecalcPath = false;
    }

    public void ObjectChosen(int touchNum)
    {
        touchNumber = touchNum;
        isChosen = true;
        renderer.material.color = Color.red; //Can be changed
    }

    public void ResetChosen()
    {
        isChosen = false;
        renderer.material.color = Color.grey; //Can be changed
    }

    /// <summary>
    /// Grid coordinates are truncated to int and resolved to the node's cell.
    /// </summary>
    public void Init(Vector2 node)
    {
        Init(FillGrid.runtime.grid.GetNodeAt((int) node.x, (int) node.y).nodeCell);
    }

    /// <summary>
    /// Puts the unit over the cell's x and z but keeps its own height; unsubscribing before
    /// subscribing keeps a single handler however often Init runs.
    /// </summary>
    public void Init(Cell startCell)
    {
        SetStart(startCell);
        CurrentCell = startCell;
        transform.position = new Vector3(startCell.transform.position.x, transform.position.y,
            startCell.transform.position.z);
        jps = FillGrid.runtime.jps;
        FillGrid.runtime.event_cellsPassabilityChanged -= handleCellsPassabilityChanged;
        FillGrid.runtime.event_cellsPassabilityChanged += handleCellsPassabilityChanged;
    }
        
	/// <summary>
	/// InitCells runs before each SetTarget search, and the nearest-cell search calls it again
	/// after each probe.
	/// </summary>
	public void Init()
	{
		FillGrid.runtime.InitCells();        
		FillGrid.runtime.event_cellsPassabilityChanged -= handleCellsPassabilityChanged;
		FillGrid.runtime.event_cellsPassabilityChanged += handleCellsPassabilityChanged;
	}

    public void SetStart(Cell startCell)
    {
        start = startCell;
        CurrentCell = startCell;
        Init();
    }

    /// <summary>
    /// Plans a route from CurrentCell to finishCell; when isNewFinish is false the stored finish
    /// stays as it was.
    /// </summary>
    public void SetTarget(Cell finishCell, bool isNewFinish = true)
    {

        if (thisTurret != null && thisTurret.isDead)
        {
            return;
        }

        // In Unity, this == null is true once the component has been destroyed.
        if (finishCell == null || this == null)
        {
            return;
        }

        // A non-enemy unit refuses a destination that holds a turret from its attack list or any
        // non-enemy turret, and keeps its old route.
        if (!thisTurret.isEnemy)
        {
            if (thisTurret.attackController.turrets.Any(a => finishCell.containedTurrets.Contains(a) && a != null)
                || finishCell.containedTurrets.Any(a => !a.isEnemy))
            {
                return;
            }
        }

        Init();

        start = CurrentCell;
        if (isNewFinish)
            finish = finishCell;

        List<Vector2> jumpPoints = new List<Vector2>();

        jumpPoints = jps.FindPath(start.node.x, start.node.y, finishCell.node.x, finishCell.node.y, FillGrid.runtime.grid, ref thisTurret);

        // When no path exists and the target cell is blocked, the unit heads to the nearest
        // reachable cell instead (or stays when there is none) and, for a new finish, that cell
        // becomes the finish.
        if (jumpPoints.Count == 0 && !canPass(finishCell.node) && start != finishCell)
        {
            // With no reachable cell found the fallback is getPath of an empty list, which is just
            // [CurrentCell], so the unit stays where it is.
            allWayCells = getPathToClosestNotBlockedSell(start, finishCell) ?? getPath(jumpPoints);
			if (isNewFinish)
				finish = allWayCells.Last();        
        }
        else
        {           
			allWayCells = getPath(jumpPoints);
        }

        // A one-cell route means the unit is already there, so it is only centered on its cell.
        if (allWayCells.Count == 1)
        {
            isMoving = false;
            isCentering = true;
            return;
        }

        isPointsFound = true;
        isMoving = true;
        isCentering = false;

        // Index 0 is the cell it stands on, so movement starts toward index 1.
        moveToCell(allWayCells[1]);
    }

    public bool canPass(Node node)
    {
        return node.IsWalkable;
    }

    /// <summary>
    /// Looks for a walkable cell near a blocked target and returns the route to it, or null if none
    /// lies within colCount rings.
    /// </summary>
    private List<Cell> getPathToClosestNotBlockedSell(Cell startCell, Cell targetCell)
    {
        List<Cell> resultPath = null;
        int resultDist = int.MaxValue;

		 
        List<Vector2> checkedCells = new List<Vector2>();


		// Ring j covers the square from -j to j around the target: j=0 is the target itself, j=1
		// its 3x3 block. The search stops after the first ring that yields a route.
		for (int j = 0; j < FillGrid.runtime.colCount; j++)
        {
			// Проверяем ячейки по квадратам с растущим радиусом
            for (int i = -j; i <= j; i++)
                for (int k = -j; k <= j; k++)
                {

                    Vector2 checkingCell = new Vector2(targetCell.node.x + i, targetCell.node.y + k);
                    // Inner cells come up again in every larger square, so cells already seen are
                    // skipped.
                    if (checkedCells.Contains(checkingCell)) continue;
                    checkedCells.Add(checkingCell);

                    Node node = FillGrid.runtime.grid.GetNodeAt((int) checkingCell.x, (int) checkingCell.y);
                    // Null nodes are skipped, as are blocked ones.
                    if (node != null && canPass(node))
                    {
                        // Distance is Manhattan while the rings are square, so the corner
                        // (x+1,y+1) of ring 1 scores 2 and its edge (x+1,y) scores 1.
                        int dist = Mathf.Abs(i) + Mathf.Abs(k);
                        // If the start cell itself lies in the ring, the unit already stands as
                        // close as it can get, and the one-cell route keeps it there.
                        if (dist != 0 && FillGrid.runtime.grid.GetNodeAt((int) checkingCell.x, (int) checkingCell.y) == startCell.node)
                        {
                            resultPath = new List<Cell>();
							resultPath.Add (startCell);
                            return resultPath;
                        }

                        List<Vector2> jumpPoints = jps.FindPath(startCell.node.x, startCell.node.y, (int) checkingCell.x, (int) checkingCell.y, FillGrid.runtime.grid, ref thisTurret);
                        FillGrid.runtime.InitCells();

                        if (jumpPoints.Count != 0)
                        {
                            List<Cell> path = getPath(jumpPoints);
                            // && binds tighter than ||: the first route found is kept, and a later
                            // one replaces it only if it is no longer and no farther from the
                            // target.
                            if (resultPath == null || resultPath.Count >= path.Count && dist <= resultDist)
                            {
                                resultPath = path;
                                resultDist = dist;
                            }
                        }
                    }
                }

            if (resultPath != null)
            {
                break;
            }
        }

        return resultPath;
    }

    /// <summary>
    /// Expands jump points into every cell between them, starting with CurrentCell; an empty list
    /// gives [CurrentCell].
    /// </summary>
    private List<Cell> getPath(List<Vector2> cluePoints)
    {
        List<Cell> listToMove = new List<Cell>();
        List<Cell> path = new List<Cell>();
        path.Add(CurrentCell);
        foreach (Vector2 point in cluePoints)
        {
            path.Add(FillGrid.runtime.grid.GetNodeAt((int)point.x, (int)point.y).nodeCell);
        }

        for (int i = 0; i < path.Count; i++)
        {
            // Only CurrentCell and the jump-point cells get the path material; the cells filled in
            // between do not.
            path[i].renderer.material = CellController.runtime.pathMaterial;
            listToMove.Add(path[i]);
            if (i == path.Count - 1) break;

            // Each step is the sign of the difference on each axis, so from (0,0) to (3,3) it
            // steps (1,1) and adds (1,1) and (2,2).
            int xCorrector = path[i + 1].node.x - path[i].node.x;
            if (xCorrector != 0)
                xCorrector /= Mathf.Abs(xCorrector);
            int yCorrector = path[i + 1].node.y - path[i].node.y;
            if (yCorrector != 0)
                yCorrector /= Mathf.Abs(yCorrector);

            Cell cl = path[i];
            // Unit steps reach path[i+1] only when a segment is horizontal, vertical or at 45
            // degrees.
            while (true)
            {
                cl = FillGrid.runtime.grid.GetNodeAt(cl.node.x + xCorrector, cl.node.y + yCorrector).nodeCell;
                if (cl == path[i + 1]) break;
                listToMove.Add(cl);
            }
        }

        return listToMove;
    }

    private void moveToCell(Cell cell)
    {
        nextCell = cell;
        Vector3 vect = nextCell.transform.position;
        // Using the unit's own height keeps Translate from moving it vertically.
        vect.y = transform.position.y;
        normalizedMoveVector = (vect - transform.position);
        normalizedMoveVector.Normalize();
        if (startMove != null)
            startMove(vect);
    }

    /// <summary>
    /// Follows another turret; a turret already in this unit's attack list is ignored.
    /// </summary>
    public void SetTarget(MovingTurret targetTurret)
    {
        if (thisTurret.attackController.turrets.Contains(targetTurret))
        {
            return;
        }

        if (targetTurret.moveObject != null)
        {
            // Routes to the target's cell first; NullTarget then drops the old target's
            // subscription before the new one is stored.
            SetTarget(targetTurret.moveObject.CurrentCell, true);
            NullTarget();
            target = targetTurret;
            // The ChangeCell event passes the moved turret, so each of its cell changes calls this
            // overload again and re-plans; -= first keeps a single subscription.
            target.moveObject.event_changeCell -= SetTarget;
            target.moveObject.event_changeCell += SetTarget;
        }
        else if (targetTurret.GetComponent<SpawnCrystal>() != null)
        {
            // A spawn crystal doesn't move, so it gets no cell-change subscription.
            SetTarget(targetTurret.GetComponent<SpawnCrystal>().curCell);
            NullTarget();
            target = targetTurret;
        }
    }

    /// <summary>
    /// Re-plans to the followed turret if there is one, otherwise to finish.
    /// </summary>
    public void RenewWay()
    {
        if (target != null)
        {
            SetTarget(target);
        }
        else
        {
            SetTarget(finish);
        }
    }

    /// <summary>
    /// Stops following the target, so a later re-plan heads for finish instead.
    /// </summary>
    public void NullTarget()
    {
        if (target != null && target.moveObject != null)
        {
            target.moveObject.event_changeCell -= SetTarget;
        }
        target = null;
    }

    private void OnDestroy()
    {
        // Drops both subscriptions so neither event calls into the destroyed unit.
        NullTarget();
        FillGrid.runtime.event_cellsPassabilityChanged -= handleCellsPassabilityChanged;
    }

    /// <summary>
    /// Three separate phases may run in one frame: path movement, centering and thrown flight;
    /// Block stops all of them.
    /// </summary>
    void Update()
    {
		if (Block) 
		{
			return;
		}

        if (isPointsFound && isMoving && !isCentering)
        {
            // A queued re-plan runs before this frame's step.
            if (isForceRecalcPath)
            {
                isForceRecalcPath = false;
                RenewWay();
            }

            isCentered = false;
            transform.Translate(normalizedMoveVector * speed * Time.deltaTime);
            RaycastHit hit;
            // Casts from 3 units above the unit, down 10 units, against the Cell layer only, to
            // find the cell under it.
            if (Physics.Raycast(transform.position + new Vector3(0, 3, 0), Vector3.down, out hit, 10, 1 << LayerMask.NameToLayer("Cell")))
            {
                // A walking unit ignores a cell that cellsInf marks as blocked (indexed [y][x])
                // unless it is a hero cell; that frame's step is still kept.
                if (!isCanFly)
                {
                    if (LayerMask.LayerToName(hit.collider.gameObject.layer) != "Cell"
                        || (!FillGrid.runtime.cellsInf
                                .cells[hit.collider.GetComponent<Cell>().node.y].cells[hit.collider.GetComponent<Cell>().node.x]
                            && !FillGrid.runtime.cellsInf.heroCells.Contains(new Vector2(
                                hit.collider.GetComponent<Cell>().node.x,
                                hit.collider.GetComponent<Cell>().node.y))))
                    {
                        return;
                    }
                }

                if (thisTurret == null || hit.collider == null || hit.collider.GetComponent<Cell>() == null)
                {
                    return;
                }

                // If the cell is unchanged, the setter's Remove drops this extra entry and its
                // Contains check then skips re-adding, leaving one entry.
                hit.collider.GetComponent<Cell>().containedTurrets.Add(thisTurret);
                CurrentCell = hit.collider.GetComponent<Cell>();
                if (prevCell != CurrentCell)
                {
                    if (prevCell != null)
                    {
                        prevCell.containedTurrets.Remove(thisTurret);
                    }

                    if (event_changeCell != null)
                        event_changeCell(thisTurret);
                    // An enemy entering a target cell reports it, is killed and destroyed; a unit
                    // named Tank also lowers SpawnController's currentQuantity by 3.
                    if (CurrentCell.node.IsTargetCell && LayerMask.LayerToName(gameObject.layer) == "Enemy")
                    {
                        if (targetReached != null)
                        {
                            targetReached(thisTurret);
                        }
                        
                        if (gameObject.name == "Tank")
                        {
                            SpawnController.runtime.currentQuantity -= 3;
                        }
                        
                        thisTurret.Death(false, true);
                        Destroy(gameObject);
                    }
                }
                // A cell counts as reached as soon as the raycast finds it, so the turn toward the
                // following cell starts on entering the cell, not at its center.
                if (CurrentCell == nextCell)
                {
                    NextCell();
                }
                prevCell = CurrentCell;
            }
        }
        if (isCentering)
        {

                            
            // Keeps moving while the unit is at least a third of the cell's x scale from the
            // center (1 unit for scale 3, compared squared) and Common.Scalar of the move
            // direction and the offset from the cell is negative.
            if ((transform.position - CurrentCell.transform.position).sqrMagnitude
                >= (CurrentCell.transform.localScale.x / 3) * (CurrentCell.transform.localScale.x / 3)
                && Common.Scalar(normalizedMoveVector, transform.position - CurrentCell.transform.position) < 0)
            {
                transform.Translate(normalizedMoveVector * speed * Time.deltaTime);
            }
            else
            {
                if (!isCentered)
                {
                    isCentered = true;
                    StopMoving();
                }
            }
        }
        // A thrown unit leaves path movement and flies straight to flyCell, ignoring passability.
        if (isThrowed)
        {
            if (isMoving)
            {
                isMoving = false;
            }
            transform.position += throwVec*throwSpeed*Time.deltaTime;
            RaycastHit hit;
            if (Physics.Raycast(transform.position + new Vector3(0, 3, 0), Vector3.down, out hit, 10, 1 << LayerMask.NameToLayer("Cell")) &&
                hit.collider.GetComponent<Cell>() == flyCell)
            {
                // On landing, the unit re-plans to finish unless it is dead, and its collider is
                // turned back on.
                CurrentCell = flyCell;
                if (!thisTurret.isDead)
                    SetTarget(finish);
                isThrowed = false;
                collider.enabled = true;
            }
        }
    }

    public void Center()
    {
        isCentering = true;
    }

    /// <summary>
    /// Finishes a move: plays the animation named after the object with _static, allows attacks
    /// again and clears the path highlighting. endMove gets the followed turret's position, or
    /// Vector3.zero if there is none.
    /// </summary>
    public void StopMoving(bool isNeedCentering = true)
    {
        GetComponent<AnimationController>().PlayAnimation(name + "_static", false);
        isCellSetByPlayer = false;
        thisTurret.canAttack = true;
        thisTurret.attackController.CanAttack = true;
        Init();
        CellController.runtime.ResetWayCells();
        isCentering = false;
        isMoving = false;
        if (endMove != null)
        {
            Vector3 vec = Vector3.zero;
            if (target != null)
            {
                vec = target.transform.position;
            }
            endMove(vec);
        }
    }

    /// <summary>
    /// Called when the unit enters nextCell; shows tutorial hints for certain units at given
    /// tutorial steps, then advances along the route.
    /// </summary>
    public void NextCell(bool isNewCell = true)
    {

        if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level3)
        {
            if (GameWindow.runtime.tutorialStep == 1 && gameObject.name == "GoblinBomb")
            {
                GameWindow.runtime.tutorial.ShowTutorWindow("T3_R3", true, TutorialLabelPosition.BottomRigth, true);
                GameWindow.runtime.tutorial.SetTarget(transform);
            }
        }

        if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level6)
        {
            if (GameWindow.runtime.tutorialStep == 0 && gameObject.name == "Rogue")
            {
                GameWindow.runtime.tutorial.ShowTutorWindow("T4_R1", true, TutorialLabelPosition.BottomRigth, true);
                GameWindow.runtime.tutorial.SetTarget(transform);
            }
        }

	    if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level12)
	    {
		    if (GameWindow.runtime.tutorialStep == 0 && gameObject.name == "Demonessa")
		    {
			    GameWindow.runtime.tutorial.ShowTutorWindow("T8_R1", true, TutorialLabelPosition.BottomRigth, true);
			    GameWindow.runtime.tutorial.SetTarget(transform);
		    }
	    }

	    if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level14)
	    {
		    if (GameWindow.runtime.tutorialStep == 0 && gameObject.name == "GoblinShaman")
		    {
			    GameWindow.runtime.tutorial.ShowTutorWindow("T13_R1", true, TutorialLabelPosition.TopLeft, true);
			    GameWindow.runtime.tutorial.SetTarget(FillGrid.runtime.grid.GetNodeAt(5, 5).nodeCell.transform);
		    }
	    }

	    if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level10)
	    {
		    if (GameWindow.runtime.tutorialStep == 0 && gameObject.name == "Ork")
		    {
			    GameWindow.runtime.tutorial.ShowTutorWindow("T5_R1", true, TutorialLabelPosition.BottomLeft, true);
			    GameWindow.runtime.tutorial.SetTarget(FillGrid.runtime.grid.GetNodeAt(5, 5).nodeCell.transform);
		    }
	    }

        if (nextCell != allWayCells.Last())
        {
            // A closed, unbroken gate on the cell just entered is opened when isAutoOpenGates is
            // set.
            if(isAutoOpenGates && nextCell.trap != null && nextCell.trap.name == "gates")
            {
                Gate tempGate = nextCell.trap.GetComponent<Gate>();
	            gateIsClose = tempGate.isClosed;

                if (!tempGate.isBroken && gateIsClose)
                {
                    tempGate.OpenAnimationPlay();                    
                }
            }

	        if (isForceRecalcPath)
	        {
		        isForceRecalcPath = false;
		        // Re-plans from the cell just entered; this clears the flag, so Update does not
		        // re-plan again for the same change.
		        start = nextCell;
		        FillGrid.runtime.InitCells();
		        CellController.runtime.ResetWayCells();
		        SetTarget(finish);
	        }
	        else
	        {
		        // IndexOf finds the first occurrence, and the unit then heads for the cell after
		        // it.
		        int curPointIndex = allWayCells.IndexOf(nextCell);
		        moveToCell(allWayCells[curPointIndex + 1]);
	        }
        }
        else
        {
            // At the last path cell the unit switches to centering, which ends in StopMoving.
            Center();
        }
    }

    public void Throw(Cell targetCell)
    {
        isMoving = false;
        isThrowed = true;
        flyCell = targetCell;
		throwSpeed = ((transform.position - targetCell.transform.position).magnitude);
        throwVec = (targetCell.transform.position - transform.position).normalized;

    }

    /// <summary>
    /// Only queues a re-plan; the flag is read while the unit moves along a path, in Update or
    /// NextCell.
    /// </summary>
    private void handleCellsPassabilityChanged(object dumb)
    {
      
        isForceRecalcPath = true;
    }
}
