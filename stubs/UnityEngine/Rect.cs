// Stand-in for the engine's Rect: a 2D rectangle by its corner (x, y) and size.
namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float xMin { get { return x; } }
        public float yMin { get { return y; } }
        public float xMax { get { return x + width; } }
        public float yMax { get { return y + height; } }

        /// <summary>Setting the centre moves the rectangle and keeps its size.</summary>
        public Vector2 center
        {
            set
            {
                x = value.x - width / 2f;
                y = value.y - height / 2f;
            }
        }
    }
}
