using UnityEngine;
using Zenject;

namespace Template.WhoIs
{
    /// <summary>
    /// A particle sent to a target, such as the timer on a right answer; it is gone after its
    /// flight time.
    /// </summary>
    public class ParticleTarget : MonoBehaviour
    {
        public float flightTime;
        public Transform target;

        public void Init(Transform start, Transform target)
        {
            this.target = target;
            transform.SetParent(start, false);
            Destroy(gameObject, flightTime);
        }

        void Update()
        {
            if (target != null)
                transform.SetParent(target, false);
        }

        public class Factory : PlaceholderFactory<ParticleTarget> { }
    }
}
