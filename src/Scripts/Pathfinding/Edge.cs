/*
 * A weighted, directed link from one node to another, taken from and given back to a StaticPooler.
 * ModifiedWeight multiplies the base weight by every WeightModifier put on the edge, and GetTo
 * hides the target while that node is unreachable.
 */
using System.Collections.Generic;
using Rentetor.Tools;

namespace Rentetor.ValleLia.Pathfinding
{
    public class Edge : IPoolable
    {
        #region Fields
        private Node _from;
        private List<WeightModifier> _weightModifiers;
        #endregion

        #region Properties
        public Node To { get; private set; }
        public float Weight { get; private set; }
        public float ModifiedWeight
        {
            get
            {
                // With no modifiers the weight is returned as is; factors 2 and 0.5 on weight 3
                // give 3 × 2 × 0.5 = 3.
                float weight = Weight;
                foreach (var modifier in WeightModifiers)
                    weight *= modifier.Factor;
                return weight;
            }
        }
        public bool Blocked => To.Unreachable;
        private List<WeightModifier> WeightModifiers => _weightModifiers ??= new List<WeightModifier>(2);
        #endregion

        #region Methods
        public static Edge Pool(Node from, Node to, float weight)
        {
            var edge = StaticPooler<Edge>.Get();
            edge.SetUp(from, to, weight);
            return edge;
        }

        public void SetUp(Node from, Node to, float weight)
        {
            _from = from;
            To = to;
            Weight = weight;
        }

        public Node GetFrom() => _from;

        /// <returns>Null when the edge is blocked, unless it is ignored.</returns>
        public Node GetTo(bool ignoreBlocked = false) => ignoreBlocked || Blocked == false ? To : null;

        /// <summary>Puts the modifier on the edge once, or takes it off.</summary>
        public void AddWeightModifier(WeightModifier modifier, bool toggle)
        {
            // Putting the same modifier on twice keeps one copy, so its factor counts once; a null
            // modifier is not added.
            if (toggle)
                WeightModifiers.AddNotNullNoDuplicate(modifier);
            else
                WeightModifiers.Remove(modifier);
        }

        public void Prepare() { }

        public void ResetElement()
        {
            // Resetting drops the node references and the modifiers, so an edge waiting in the
            // pool holds no old nodes.
            SetUp(null, null, 0f);
            WeightModifiers.Clear();
        }
        #endregion
    }
}
