/*
 * Row widget with a wave's number label and the delay label that WaveEditor reads on Save.
 */
using UnityEngine;

public class WaveItem : BaseObject{
    public UILabel delay_lbl;
    public UILabel waveNum_lbl;
}
