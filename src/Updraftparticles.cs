/*
 * Fits a visual effect to the box collider on start. Half the collider size becomes Width and
 * Height, and SpawnRate is the area times 0.5, so a 4 by 2 box gives 4.
 */
using UnityEngine;
using UnityEngine.VFX;

public class Updraftparticles : MonoBehaviour
{
    private float spawnRate = 0.5f;
    private BoxCollider2D col;
    private VisualEffect vfx;

    // Start is called before the first frame update
    void Start()
    {
        col = GetComponent<BoxCollider2D>();
        vfx = GetComponent<VisualEffect>();
        vfx.SetFloat("Width", col.size.x/2f);
        vfx.SetFloat("Height", col.size.y/2f);
        vfx.GetFloat("Speed");
        vfx.SetFloat("SpawnRate", col.size.x*col.size.y*spawnRate);
    }
}
