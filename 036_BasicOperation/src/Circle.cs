namespace BasicOperation
{
    /// <summary>
    /// A round hit region given as center and radius, in the image's rect units.
    /// </summary>
    public class Circle : BaseGraph
    {
        public float radius;
    }
}
