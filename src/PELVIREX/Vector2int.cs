/*
 * A pair of ints passed around as an object (queued, boxed in lists), so a class rather than a
 * struct.
 */
namespace PELVIREX
{
    public class Vector2int
    {
        public int x;
        public int y;

        public Vector2int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
