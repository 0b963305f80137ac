/*
 * Moves the bullet along its local up axis each frame and destroys it once it crosses the destroyY
 * height.
 */
using UnityEngine;

public class BulletControl : MonoBehaviour
{
    public float destroyY;

    public float speed = 20;

    void Update()
    {
        transform.Translate(Vector2.up*speed*Time.deltaTime);

        // A positive destroyY is treated as a ceiling and any other value, zero included, as a
        // floor.
        if (destroyY > 0)
        {
            if (transform.position.y >= destroyY)
                Destroy(this.gameObject);
        }
        else
        {
            if(transform.position.y <= destroyY)
                Destroy(this.gameObject);
        }
    }
}
