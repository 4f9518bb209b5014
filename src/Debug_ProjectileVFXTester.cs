using UnityEngine;
/// <summary>
/// Debug spawner: each Space release fires a projectile from here at the target.
/// </summary>
public class Debug_ProjectileVFXTester : MonoBehaviour {
    public GameObject projectile;
    public Transform target;
    // Start is called before the first frame update
    void Start() {
        
    }

    // Update is called once per frame
    void Update() {
        if(Input.GetKeyUp(KeyCode.Space)) {
            var spawnedProjectile = GameObject.Instantiate(projectile, this.transform.position, this.transform.rotation);
            // The prefab must carry Debug_ProjectileVFX, or this line throws.
            spawnedProjectile.GetComponent<Debug_ProjectileVFX>().target = target;
        }
    }
}
