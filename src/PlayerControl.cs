/*
 * Removes enemy bullets that touch the player and reports each hit to GameManager.GetDamage.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour
{
    public GameManager manager;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "BulletEnemy")
        {
            Destroy(other.gameObject);
            manager.GetDamage();
        }
    }
}
