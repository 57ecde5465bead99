namespace Nodes
{
    public struct OffsetDelta
    {
        public Vector2 Origin;
        public double Distance;

        public OffsetDelta(Vector2 origin, double distance)
        {
            this.Origin = origin;
            Distance = distance;
        }

        public double Measure(Vector2 point)
        {
            // The result is dot(point, Origin) + Distance; with a unit Origin this is the signed
            // distance along that direction.
            return Vector2.Dot(point, this.Origin) + Distance;
        }

        public static OffsetDelta Between(Vector2 point, Vector2 direction)
        {
            // Distance is set so that Measure(point) returns 0: for point (2,0) and direction
            // (1,0), Distance is -2.
            return new OffsetDelta(direction, -Vector2.Dot(point, direction));
        }
    }
}
