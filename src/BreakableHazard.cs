/*
 * Breaks once when a trigger collider tagged Projectile enters it: it disables its own box
 * collider if it has one, hides solidPiece, and plays its particle effect and a random sound.
 */
using UnityEngine;

public class BreakableHazard : MonoBehaviour {
    public GameObject solidPiece;
    public bool broken;
    BoxCollider2D pCollider;
    // Use this for initialization
    void Start () {
        pCollider = GetComponent<BoxCollider2D>();
    }
    
    // Update is called once per frame
    void Update () {
	
	}

    void OnTriggerEnter2D(Collider2D other) {

        if (!broken && other.tag == "Projectile") {
            if (pCollider)
                pCollider.enabled = false;
            solidPiece.SetActive(false);
            GetComponent<ParticleSystem>().Play();
            broken = true;
            GetComponent<SoundPlayer>().PlayRandomSound();
        }
    }
}
