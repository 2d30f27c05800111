/*
 * A MonoBehaviour for one grid square that keeps references to its trap, platform, monster spawn
 * marker, path-search Node and contained turrets, and swaps its own material when chosen. Blocking
 * is passed to the parent CellController, which Start looks up, and the path-pointer animation
 * keeps moving while the game is paused.
 */
using System.Collections.Generic;
using EnemyAICallBacks;
using UnityEngine;

public class Cell : MonoBehaviour
{
    public TrapType platformType = TrapType.None;
    public TrapType trapType = TrapType.None;

    public bool isPlatformVisible = false;
    
    public GameObject trapPlatform;
    public MonstrRespawn monsterRespawn;
    public GameObject monsterFinish;

    public GameObject trap;
    private bool isChosen = false;

    public int visibleGroup = -1;

    private CellController controller;

    public Node node;

    public List<MovingTurret> containedTurrets;

    public TextMesh text;

    public List<Cell> kickCells;

    public List<KickTypes> kickTypes;

    public int trapPrice;

    public GameObject PathView;
    public Material lastPathCellMaterial;

    private bool _isActivate;

    public Transform source;

    public bool isActivate
    {
        get
        {
            return _isActivate;
        }
        set
        {
            _isActivate = value;
            // Every assignment, true or false, restarts the PathPointerWave clip; the stored value
            // has no other effect here.
            var animation = PathView.animation;
            animation.clip = animation.GetClip("PathPointerWave");
            animation.Play();
        }
    }

    public bool IsChosen
    {
        get
        {
            return isChosen;
        }
        set
        {
            // The material comes from the shared CellController.runtime, which must exist when
            // this is assigned.
            transform.renderer.material =  value ? CellController.runtime.blockedMaterial : CellController.runtime.standardMaterial;
            isChosen = value;
        }
    }

    //functions
    private void Awake()
    {
        containedTurrets = new List<MovingTurret>();
    }

    private void Update()
    {
        // With the time scale at zero, the clip is moved forward by hand, one fixed time step per
        // frame.
        if(Time.timeScale == 0)
            PathView.animation[PathView.animation.clip.name].time += Time.fixedDeltaTime;
    }

    private void Start()
    {
        controller = transform.parent.GetComponent<CellController>();
    }

    public void ActivatePathView(bool isActivate)
    {
        PathView.SetActive(isActivate);
    }

    public void Choose()
    {
        // This toggles the field directly, skipping the material swap in IsChosen, and leaves
        // blocking to the controller, which is only set in Start.
        isChosen = !isChosen;
        controller.BlockCell(this, isChosen);
    }
}
