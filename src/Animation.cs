/*
 * Holds a list of animation frames with a current frame index, a loop flag and a frame speed.
 */
using System.Collections.Generic;

namespace GravityWars
{
    public class Animation
    {
        public List<AnimationElement> Frames;
        public int CurrentFrame;
        public bool Loop;
        public int FrameSpeed = 1;
    }

    
}
