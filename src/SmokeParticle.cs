/*
 * Smoke puffs that start near a given point, drift with a slowly decaying randomized momentum, and
 * change colour and size over a short lifetime. A caller builds a particle, registers it through
 * AddToGameList, then calls Play once per frame and Draw to render it until Expired turns true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
public class SmokeParticle : IPlayable
{
  #region Public Fields

  public static int BaseLifeTime = 70;

  public Vector2 Momentum;

  public Vector2 Position;

  #endregion Public Fields

  #region Private Fields

  private static float smokeSpeedVariation = 2.5f;

  private static float frameMultiplier = 0.95f;

  private static float initialScale = 0.125f;

  private static float finalScale = 5f;

  /// <summary>
  /// Lifetime jitter is computed from BaseLifeTime in the constructor, so this value does not feed
  /// into it.
  /// </summary>
  private int _lifeTimeVariation = 20;

  private float _positionVariation = 6;

  private static object locker = new object();

  private int _lifeTime;

  private float _scale;

  private int _frameCount;

  private Color _color;

  public bool Expired = false;

  #endregion Private Fields

  #region Public Constructors

  public SmokeParticle(Vector2 position, Vector2 momentum)
  {
    var r = GravityWarsGame.r;
    // Each axis shifts by r.Next(6) - 3, which is -3 to 2 pixels, so a burst of puffs does not
    // stack on one point.
    Position = position + new Vector2(r.Next((int)_positionVariation)-_positionVariation/2, r.Next((int)_positionVariation)-_positionVariation/2);

    Vector2 newMomentum = Helpers.AngleToVector(Helpers.GetRandomAngle());
    float speed = Helpers.GetRandomScale()* smokeSpeedVariation;
    Momentum = momentum + newMomentum*speed;
    // With BaseLifeTime 70 this is 70 + r.Next(17) - 8, a lifetime of 62 to 78 frames.
    _lifeTime = BaseLifeTime + r.Next(BaseLifeTime/4) - BaseLifeTime/8;
  }

  #endregion Public Constructors

  #region Public Methods

  public static void AddToGameList(SmokeParticle s)
  {
    // The static lock serializes every caller of this method that adds to the shared smoke list.
    lock (locker)
    {
      GravityWarsGame.ThisGame.smoke.Add(s);
    }
  }

  public void Play()
  {
    _frameCount++;
    if (_frameCount == _lifeTime)
    {
      Expired = true;
    }
    else
    {
      float p = (float)_frameCount / (float)_lifeTime;
      _color = GravityWarsGame.smokeGradient.GetColor(p);
      // The fraction drives the size, e.g. frame 35 of 70 gives 0.125 + 0.5 * 5 = 2.625.
      _scale = initialScale + (float)_frameCount / (float)_lifeTime * finalScale;

      // Momentum keeps 95% per frame, so the drift fades out well before the puff expires.
      Momentum *= frameMultiplier;
      Position += Momentum;
    }
  }

  public void Draw(SpriteBatch spriteBatch)
  {
    spriteBatch.Draw(GravityWarsGame.fadeParticleTexture, Position, null, _color, 0, new Vector2(0, 0), _scale, SpriteEffects.None, 0);
  }

  #endregion Public Methods
}
}
