/*
 * Shows two on-screen buttons: one disables the listed Animators and pushes nearby Rigidbodies
 * with an explosion force, and the other re-enables the Animators.
 */
using UnityEngine;

public class EnableRagdollAndGiveForce : MonoBehaviour
{

    public Animator[] targetCharAnimators;
    public Transform forceExplodePoint;

    public float forceIntensity = 1;
    public float radius = 1;
    public ForceMode forceMode = ForceMode.Impulse;
    public float uplifeModify = 0;

    void Start()
    {

    }

    void Update()
    {

    }
    public void OnGUI()
    {
        // Rect is x, y, width, height in screen pixels.
        if (GUI.Button(new Rect(100, 100, 100, 200), "kill"))
        {
            foreach (var _targetCharAnimators in targetCharAnimators)
            {
                _targetCharAnimators.enabled = false;
            }

            Vector3 _pos = forceExplodePoint.position;
            // Every collider within radius of the explosion point is collected.
            Collider[] _hitColliders = Physics.OverlapSphere(_pos, radius);

            foreach (var _hitCollider in _hitColliders)
            {
                Rigidbody _rigidbody = _hitCollider.GetComponent<Rigidbody>();
                if (_rigidbody != null)
                {
                    // A Rigidbody with several colliders inside the sphere receives the force once
                    // per collider.
                    _rigidbody.AddExplosionForce(forceIntensity, _pos, radius, uplifeModify, forceMode);
                }

            }
        }

        if (GUI.Button(new Rect(300, 100, 100, 200), "unkill"))
        {
            foreach (var _targetCharAnimators in targetCharAnimators)
            {
                _targetCharAnimators.enabled = true;
            }
        }
    }
}
