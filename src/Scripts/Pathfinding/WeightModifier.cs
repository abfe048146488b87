namespace Rentetor.ValleLia.Pathfinding
{
    /// <summary>Multiplies the weight of the edges it is put on (<see cref="Node.ModifyWeight"/>).</summary>
    public class WeightModifier
    {
        public float Factor { get; }

        public WeightModifier(float factor) => Factor = factor;
    }
}
