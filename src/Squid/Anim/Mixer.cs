/*
 * Pairs a layer number with a transform. SetAnim moves a clip onto that layer and adds the
 * transform as its mixing transform; having no mixer means layer 0.
 */
using UnityEngine;

namespace Squid.Anim
{
    public class Mixer
    {
        private readonly int layer;
        private readonly Transform transform;

        public Mixer(int layer, Transform transform)
        {
            this.layer = layer;
            this.transform = transform;
        }

        public int Layer
        {
            get { return this.layer; }
        }

        public Transform Transform
        {
            get { return this.transform; }
        }

        public override string ToString()
        {
            return string.Format("{0}({1})", this.transform.name, this.layer);
        }
    }
}
