// Stand-in for the Farseer Unity port's XNA-style 2D vector (Microsoft.Xna.Framework.FVector2).
namespace Microsoft.Xna.Framework
{
    public struct FVector2
    {
        public float X;
        public float Y;

        public FVector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float LengthSquared()
        {
            return X * X + Y * Y;
        }

        public static FVector2 operator +(FVector2 a, FVector2 b)
        {
            return new FVector2(a.X + b.X, a.Y + b.Y);
        }

        public static FVector2 operator -(FVector2 a, FVector2 b)
        {
            return new FVector2(a.X - b.X, a.Y - b.Y);
        }
    }
}
