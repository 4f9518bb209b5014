using UnityEngine;

namespace IxriTro{
    /// <summary>
    /// Spring bones for hair and cloth. Each frame after animation, each listed bone is put back to
    /// the pose it had under its parent at start and then turned so that the tip towards its
    /// first child trails that rest place: it keeps part of its last motion (less with more drag),
    /// is pulled back by stiffness and pushed out of the colliders. Bones are listed parent first.
    /// Switched off, the bones stay as they were last left.
    /// </summary>
    public class SpringManager:MonoBehaviour{
        public Transform[] springBones = new Transform[0];
        public SpringCollider[] colliders = new SpringCollider[0];
        [Range(0, 1)]
        public float stiffness = .1f;
        [Range(0, 1)]
        public float drag = .4f;

        Quaternion[] restLocalRotations;
        Vector3[] localTipDirections;
        float[] lengths;
        Vector3[] tips;
        Vector3[] lastTips;

        void Awake() {
            restLocalRotations = new Quaternion[springBones.Length];
            localTipDirections = new Vector3[springBones.Length];
            lengths = new float[springBones.Length];
            for (int i = 0; i < springBones.Length; i++) {
                restLocalRotations[i] = springBones[i].localRotation;
                // A bone without children has length 0 and is left as animated.
                foreach (Transform child in springBones[i]) {
                    localTipDirections[i] = child.localPosition.normalized;
                    lengths[i] = (child.position - springBones[i].position).magnitude;
                    break;
                }
            }
        }

        /// <summary>
        /// Starts from the current pose at rest, so switching back on does not fling the bones.
        /// </summary>
        void OnEnable() {
            tips = new Vector3[springBones.Length];
            lastTips = new Vector3[springBones.Length];
            for (int i = 0; i < springBones.Length; i++) {
                tips[i] = lastTips[i] = restTipOf(i);
            }
        }

        Vector3 restTipOf(int i) {
            return springBones[i].position + springBones[i].rotation * localTipDirections[i] * lengths[i];
        }

        void LateUpdate() {
            for (int i = 0; i < springBones.Length; i++) {
                if (lengths[i] <= 0) {
                    continue;
                }
                Transform bone = springBones[i];
                bone.localRotation = restLocalRotations[i];
                Vector3 restTip = restTipOf(i);
                Vector3 tip = tips[i] + (tips[i] - lastTips[i]) * (1 - drag) + (restTip - tips[i]) * stiffness;

                foreach (SpringCollider springCollider in colliders) {
                    Vector3 away = tip - springCollider.transform.position;
                    if (away.magnitude < springCollider.radius) {
                        tip = springCollider.transform.position + away.normalized * springCollider.radius;
                    }
                }

                // The bone keeps its length; only its direction follows the tip.
                tip = bone.position + (tip - bone.position).normalized * lengths[i];
                lastTips[i] = tips[i];
                tips[i] = tip;
                Vector3 from = restTip - bone.position;
                Vector3 to = tip - bone.position;
                float angle = Mathf.Acos(Mathf.Clamp(Vector3.Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
                bone.rotation = Quaternion.AngleAxis(angle, Vector3.Cross(from, to)) * bone.rotation;
            }
        }
    }
}
