/*
 * Base actor whose damage hooks each pass the event object to any script on the same GameObject
 * through Unity's SendMessage. Overrides can extend a hook, and listeners can react without
 * holding a direct reference to the actor.
 */
using UnityEngine;

namespace LandeLor.Core
{
  public class CActor : MonoBehaviour
  {
    // Public members
    public bool bShouldReceiveDamage = true;	// Should this actor receive damage?

    /// <summary>
    /// The amount, causer and instigator are not forwarded; receivers get only the event object,
    /// and a GameObject with no matching handler is ignored.
    /// </summary>
    public virtual void TakeDamage( float Damage, CDamageEvent DamageEvent, CActor DamageCauser, CController EventInstigator )
    {
      SendMessage( "OnDamageEvent", DamageEvent, SendMessageOptions.DontRequireReceiver );
    }

    public virtual void TakePointDamage( float Damage, CPointDamageEvent PointDamageEvent, CActor DamageCauser, CController EventInstigator )
    {
      SendMessage( "OnPointDamageEvent", PointDamageEvent, SendMessageOptions.DontRequireReceiver );

    }

    public virtual void DamageDelivered( float BaseDamage, CDamageEvent DamageEvent, CActor DamageReceiver, CController EventReceiver )
    {
      SendMessage( "OnDamageDeliveredEvent", DamageEvent, SendMessageOptions.DontRequireReceiver );
    }

    public virtual void PointDamageDelivered( float BaseDamage, CPointDamageEvent PointDamageEvent, CActor DamageReceiver, CController EventReceiver )
    {
      SendMessage( "OnPointDamageDeliveredEvent", PointDamageEvent, SendMessageOptions.DontRequireReceiver );
    }
  }
}
