using UnityEngine;

namespace IxriTro{
    /// <summary>
    /// Spring bones for hair and cloth. After the animator has posed the character, each listed bone
    /// is turned so that the tip towards its first child trails its animated place: it keeps part of
    /// its last motion (less with more drag), is pulled back by stiffness and pushed out of the
    /// colliders. Bones are listed parent first. Switched off, the bones keep the animated pose.
    /// </summary>
    public class SpringManager:MonoBehaviour{
        public Transform[] springBones = new Transform[0];
        public SpringCollider[] colliders = new SpringCollider[0];
        [Range(0, 1)]
        public float stiffness = .1f;
        [Range(0, 1)]
        public float drag = .4f;

        Vector3[] localTipDirections;
        float[] lengths;
        Vector3[] tips;
        Vector3[] lastTips;

        void Awake() {
            localTipDirections = new Vector3[springBones.Length];
            lengths = new float[springBones.Length];
            for (int i = 0; i < springBones.Length; i++) {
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
                tips[i] = lastTips[i] = animatedTip(i);
            }
        }

        Vector3 animatedTip(int i) {
            return springBones[i].position + springBones[i].rotation * localTipDirections[i] * lengths[i];
        }

        void LateUpdate() {
            for (int i = 0; i < springBones.Length; i++) {
                if (lengths[i] <= 0) {
                    continue;
                }
                Transform bone = springBones[i];
                Vector3 restTip = animatedTip(i);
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
                bone.rotation = Quaternion.FromToRotation(restTip - bone.position, tip - bone.position) * bone.rotation;
            }
        }
    }
}
