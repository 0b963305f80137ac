/*
 * Counts bullet hits on one enemy and asks the GameManager to remove the enemy when its lives
 * reach zero.
 */
using UnityEngine;

public class EnemyControl : MonoBehaviour
{
    public GameManager manager;
    public EnemyProperties enemy;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Bullet")
        {
            Destroy(other.gameObject);
            enemy.lifes--;
            if (enemy.lifes <= 0)
                manager.DestroyEnemy(this.gameObject);
        }
    }
}
