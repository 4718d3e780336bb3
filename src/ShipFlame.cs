using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace GravityWars
{
    public class ShipFlame
    {
        //values from the ship that leaves the flame
        float _scale;
        // the minimum speed a flame object will always have
        static float minFlameSpeed = 1.0f;
        // the maximum varaition in the speed of a flame object
        static float flameSpeedVariation = 2.0f;
        // the number of frames this flame has been played
        private int frameCount;
        //the maximum number of frames the flame is drawn for
        static int lifeTime = 25;

        //the ship the flame object was thrusted from, its transform places the flame on screen
        private SpaceShip _owner;
        private Color _color;
        
        //the positional data for the flame to draw
        public Vector2 Position;
        public Vector2 Momentum;
        
        //flags whether the flame should be disposed of
        public bool Expired = false;

        /// <summary>
        /// Initialze a new flame object created from ship, starting at one
        /// of the ship's jets
        /// </summary>
        /// <param name="ship">the object that creates this flame</param>
        public ShipFlame(SpaceShip ship)
        {
            _owner = ship;
            Position = ship.JetPosition;
            //determine a random jet along the axis of the ship
            ThreadSafeRandom tsr = GravityWarsGame.r;
            int whichjet = tsr.Next(ship.NumJets);
            Position = new Vector2(Position.X, Position.Y + ship.JetSeparation * whichjet);

            // thrust in a direction randomly varying from the direction the ship is pointing in
            //  by 10 degrees either side
            Momentum = Helpers.AngleToVector(MathHelper.ToRadians
                (tsr.Next(20) - 10f
                ));

            //give each flame a random speed so they diverge over time
            Momentum *= (tsr.Next(100) / 100f) * flameSpeedVariation + (minFlameSpeed);
        }
        public void Play()
        {
            frameCount++;
            if (frameCount < lifeTime)
            {
                float lifescale = (float)frameCount / (float)lifeTime;
                _color = GravityWarsGame.flameGradient.GetColor(lifescale);


                _scale = 1.0f * lifescale;

                Position += Momentum;
            }
            else
            {
                Expired = true;
            }

        }
        public void Draw(SpriteBatch spriteBatch)
        {
            Vector2 transformedPos = Vector2.Transform(Position, _owner.Transform);
            Vector2 origin = new Vector2(GravityWarsGame.fadeParticleTexture.Height / 2f,GravityWarsGame.fadeParticleTexture.Height / 2f);
            spriteBatch.Draw(GravityWarsGame.fadeParticleTexture, transformedPos, null,
                _color, 0.0f, origin, _scale, SpriteEffects.None, 0.0f);
        }
    }
}
