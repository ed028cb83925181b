namespace LandeLor.Core
{
  /// <summary>
  /// The message a damaged actor's scripts receive with OnDamageEvent.
  /// </summary>
  public class CDamageEvent
  {
  }

  /// <summary>
  /// Damage at a point, received with OnPointDamageEvent.
  /// </summary>
  public class CPointDamageEvent : CDamageEvent
  {
  }
}
