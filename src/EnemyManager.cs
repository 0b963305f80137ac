/*
 * Holds a static catalogue of the five enemy kinds and hands out copies by id. GameManager gives
 * each spawned enemy its own copy, so decrementing lives on one enemy leaves the catalogue
 * untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
    /// <summary>
    /// Each id must be unique. The id also names the animator controller loaded from AnimEnemies.
    /// </summary>
    public static List<EnemyProperties> enemies = new List<EnemyProperties>()
    {
        new EnemyProperties
        {
            id = 1,
            lifes = 1,
            spriteName = "Enemy_1_01",
            spriteColor = Color.blue
        },
        new EnemyProperties
        {
            id = 2,
            lifes = 2,
            spriteName = "Enemy_2_01",
            spriteColor = Color.green
        },
        new EnemyProperties
        {
            id = 3,
            lifes = 3,
            spriteName = "Enemy_3_01",
            spriteColor = Color.red
        },
        new EnemyProperties
        {
            id = 4,
            lifes = 4,
            spriteName = "Enemy_4_01",
            spriteColor = Color.yellow
        },
        new EnemyProperties
        {
            id = 5,
            lifes = 50,
            spriteName = "Boss_01",
            spriteColor = Color.white
        }
    };

    /// <summary>
    /// Copies field by field into a new object. Color is a struct and string is immutable, so
    /// sharing those values cannot leak changes back.
    /// </summary>
    public static EnemyProperties CloneEnemy(EnemyProperties _enemy)
    {
        return new EnemyProperties
        {
            id = _enemy.id,
            lifes = _enemy.lifes,
            spriteName = _enemy.spriteName,
            spriteColor = _enemy.spriteColor
        };
    }

    /// <summary>
    /// Linear search that returns a copy of the first match. An unknown id returns null, which
    /// PrintStage turns into a gap in the row.
    /// </summary>
    public static EnemyProperties GetEnemyByID(int _id)
    {
        for(int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i].id == _id)
                return CloneEnemy(enemies[i]);
        }

        return null;
    }

}

/// <summary>
/// Serializable so instances can show up in the Unity inspector, as EnemyControl.enemy does.
/// </summary>
[System.Serializable]
public class EnemyProperties
{
    public int id;
    public string spriteName;
    public int lifes;
    public Color spriteColor;
}
