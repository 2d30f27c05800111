/*
 * Row widget for one enemy pack; Awake adds every Enemies name to its enemy type popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PackItem : BaseObject {
    public UILabel delay_lbl;
    public UILabel packNumber_lbl;
    public UIPopupList enemyType_lst;
    
    private void Awake() {
        string[] enNames = Enum.GetNames(typeof(Enemies));
        enemyType_lst.items.AddRange(enNames);
    }
}
