using UnityEngine;

public class SlowBuff : BaseBuff {

    /// <summary>
    /// Процент замедления врага (0-100).
    /// </summary>
    public float slowPercent = 30;

    /// <summary>
    /// Абсолютное значение замедления в юнит/сек. Для рассчета скорости используется процент замедления. Рассчитывается при старте баффа в зависимости от начальной скорости врага.
    /// </summary>
    float absSlowValue;

    protected override void SetBuff()
    {
        base.SetBuff();
        // The slow is taken from initialSpeed, not current speed, so stacked slows subtract fixed
        // amounts; 100 speed at 30 gives 30.
        absSlowValue = target.moveObject.initialSpeed * slowPercent * 0.01f;
        target.moveObject.speed -= absSlowValue;
    }

    protected override void EndBuff()
    {
        // Adds back exactly what SetBuff took off.
        target.moveObject.speed += absSlowValue;
        base.EndBuff();
    }

}
