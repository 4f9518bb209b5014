/*
 * Moves toward a target at a fixed speed each frame while facing it. On collision or trigger
 * contact, spawns an explosion effect at its pose and destroys itself.
 */
using UnityEngine;
public class Debug_ProjectileVFX : MonoBehaviour {
    public Transform target;
    public float speed = 1f;
    public GameObject explosionVFX;
    // Start is called before the first frame update
    void Start() {
        
    }

    // Update is called once per frame
    void Update() {
        if(target) {
            this.transform.position = Vector3.MoveTowards(this.transform.position, target.position, speed * Time.deltaTime);
            this.transform.LookAt(target);
        }
    }

    void OnCollisionEnter(Collision collision) {
        Debug.Log("Hit");
        GameObject.Instantiate(explosionVFX, this.transform.position, this.transform.rotation);
        GameObject.Destroy(this.gameObject);
    }

    void OnTriggerEnter(Collider other) {
        Debug.Log("Hit");
        GameObject.Instantiate(explosionVFX, this.transform.position, this.transform.rotation);
        // Unlike the collision case, removal waits one second here, so the object keeps moving
        // toward the target in the meantime.
        GameObject.Destroy(this.gameObject, 1f);
    }
}
