/*
 * Plays a list of sprites as a frame animation, one frame every speed seconds, and destroys its
 * object after the last frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticulesMulti : MonoBehaviour
{
    SpriteRenderer rend;

    public float speed;

    public List<Sprite> allTextures;

    int currenttexture;

    float timeRate;

    // Start is called before the first frame update
    void Start()
    {
        rend = GetComponent<SpriteRenderer>();
        currenttexture = 0;
    }

    // Update is called once per frame
    void Update()
    {
        timeRate += Time.deltaTime;
        // The object is destroyed one interval after the last frame. With 4 sprites and speed 0.1,
        // it lives about 0.5 s.
        if(timeRate >= speed)
        {
            if (currenttexture >= allTextures.Count)
            {
                Destroy(this.gameObject);
                return;
            }

            rend.sprite = allTextures[currenttexture];
            currenttexture++;
            timeRate = 0;
        }
    }
}
