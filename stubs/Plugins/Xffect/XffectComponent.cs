// Stand-in for Xffect's XffectComponent (a particle effect): keeps the goals it is given, draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Xft
{
    public class XffectComponent : MonoBehaviour
    {
        /// <summary>Goal transforms by effect layer name.</summary>
        public Dictionary<string, Transform> GravityGoals = new Dictionary<string, Transform>();
        public Dictionary<string, Transform> CollisionGoals = new Dictionary<string, Transform>();

        /// <summary>Starts the effect: its object becomes active.</summary>
        public void Active()
        {
            gameObject.SetActive(true);
        }

        public void SetGravityGoal(Transform goal, string eflName)
        {
            GravityGoals[eflName] = goal;
        }

        public void SetCollisionGoalPos(Transform pos, string eflName)
        {
            CollisionGoals[eflName] = pos;
        }
    }
}
