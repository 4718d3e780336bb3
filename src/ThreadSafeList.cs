/*
 * Declares an empty ThreadSafeList class with only a parameterless constructor.
 */
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    class ThreadSafeList
    {
        public ThreadSafeList()
        {
        }
    }
}
