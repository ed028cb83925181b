/*
 * When selected at activation, this booster spends one charge, then after the given delay plays
 * its sound and fills the current game character's score bar through Boost.
 */
using UnityEngine;
using DG.Tweening;

[CreateAssetMenu(menuName = "Game/Inventory/BoosterItems/BoosterItem_CharacterBoost")]
public class BoosterItem_CharacterBoost : BoosterItem {
    public SoundType boostSound;

    public override float Activate(float delay) {
        if(bSelected.Value) {
            amount.Value--;
            Debug.Log(this + " activated!");

            var delaySeq = DOTween.Sequence().AppendInterval(delay);
            delaySeq.OnComplete(()=>{
                Debug.Log("Character is boosted!");

                boostSound.Play();

                MyGameSettings.Instance.gameCharacter.Boost();
            });

            // When used it returns 0.5; when not selected it returns 0 and spends no charge.
            return 0.5f;
        }

        return 0;
    }
}
