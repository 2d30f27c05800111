using UnityEngine;

public class PoisonBuff : BaseBuff {

    /// <summary>
    /// Количество урона, которое поглощается в 100 раз чаще, чем обновляется метод. Устанавливается при создании объекта.
    /// </summary>
    public float damagePerUpdate = 0.01f;

    protected override void PerUpdateAction()
    {
        // Runs every update regardless of frame time, so damage per second grows with frame rate.
        target.Damage(damagePerUpdate, null);
    }
}
