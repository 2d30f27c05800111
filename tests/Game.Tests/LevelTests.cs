using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LevelTests
{
    [Fact]
    public void Scratch()
    {
        var log = new System.Text.StringBuilder();
        using (var play = Play.Returning("TutorLevel1=1"))
        {
            play.Run("click Play", "wait 2", "click LevelButton_01", "click Start", "wait 1");
            var archer = GameObject.Find("Archer");
            play.Run("click btnStartWave");
            for (int i = 0; i < 40; i++)
            {
                play.Run("wait 0.5");
                foreach (var m in TempLevelController.runtime.mobs)
                    if (m != null) log.AppendLine(i + " " + m.name + " " + m.transform.position + " hp " + m.health + " cell " + (m.moveObject.CurrentCell == null ? "" : m.moveObject.CurrentCell.name));
                var ac = archer.GetComponent<AttackController>();
                log.AppendLine("  archer turrets " + ac.turrets.Count + " cur " + ac.currentTarget + " money " + TempLevelController.runtime.Money + " lives " + TempLevelController.runtime.lives);
            }
            log.AppendLine(Play.Errors);
        }
        File.WriteAllText("/tmp/h1-debug.txt", log.ToString());
    }
}
