/*
 * Gives a spring sphere a radius and draws it green in the editor when selected.
 */
using UnityEngine;

namespace IxriTro{
    public class SpringCollider:MonoBehaviour{        
        public float radius = .5f;      

        void OnDrawGizmosSelected() {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, radius);

        }
    }
}
