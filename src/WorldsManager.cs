using System.Collections.Generic;
using UnityEngine;

public class WorldsManager : MonoBehaviour
{
    /// <summary>
    /// Each world lists its enemy ids one row at a time (0 leaves a gap) and its star thresholds in
    /// seconds, star3 the fastest.
    /// </summary>
    public static List<WorldProperties> worlds = new List<WorldProperties>()
    {
        new WorldProperties
        {
            id = 1,
            name = "World 1",
            lifes = 3,
            star3 = 30,
            star2 = 60,
            star1 = 90,
            enemies = new List<List<int>>()
            {
                new List<int>() { 1, 1, 1, 1, 1, 1 },
                new List<int>() { 2, 2, 0, 0, 2, 2 }
            }
        },
        new WorldProperties
        {
            id = 2,
            name = "World 2",
            lifes = 3,
            star3 = 45,
            star2 = 90,
            star1 = 135,
            enemies = new List<List<int>>()
            {
                new List<int>() { 3, 3, 3, 3, 3 },
                new List<int>() { 4, 0, 4, 0, 4 },
                new List<int>() { 2, 2, 2, 2, 2 }
            }
        },
        new WorldProperties
        {
            id = 3,
            name = "World 3",
            lifes = 5,
            star3 = 60,
            star2 = 120,
            star1 = 180,
            enemies = new List<List<int>>()
            {
                new List<int>() { 0, 0, 5, 0, 0 },
                new List<int>() { 4, 4, 4, 4, 4 }
            }
        }
    };

    /// <summary>
    /// Returns a separate copy, so spending lives in a stage never changes the world in the list.
    /// </summary>
    public static WorldProperties CloneWorld(WorldProperties _world)
    {
        return new WorldProperties
        {
            id = _world.id,
            name = _world.name,
            lifes = _world.lifes,
            star1 = _world.star1,
            star2 = _world.star2,
            star3 = _world.star3,
            enemies = _world.enemies.ConvertAll(row => new List<int>(row))
        };
    }

    /// <summary>
    /// Returns null when no world has the id.
    /// </summary>
    public static WorldProperties GetWorldByID(int _id)
    {
        for(int i = 0; i < worlds.Count; i++)
        {
            if (worlds[i].id == _id)
                return CloneWorld(worlds[i]);
        }

        return null;
    }

}

[System.Serializable]
public class WorldProperties
{
    public int id;
    public string name;
    public int lifes;
    public int star1;
    public int star2;
    public int star3;
    public List<List<int>> enemies;
}
