/*
 * When selected, replaces plain tokens on the board with randomly chosen special elements. It
 * counts cells whose top element is a token of the configured token type and schedules one
 * insertion for every cellsPerSpawn of them, spaced 0.25 seconds apart after the given delay. Each
 * insertion picks a random free matching cell and marks it busy, then later kills the token and
 * inserts a prefab that keeps the old colour. It returns the total stagger time.
 */
using UnityEngine;
using System.Linq;
using Match3Framework;
using DG.Tweening;
using Match3Framework.Core;

[CreateAssetMenu(menuName = "Game/Inventory/BoosterItems/BoosterItem_Insertion")]
public class BoosterItem_Insertion : BoosterItem {
    public GameObject[] elementPrefabs;

    public SoundType insertionSound;

    public GameObject insertionFX;

    public int cellsPerSpawn;

    public override float Activate(float delay) {
        if(bSelected.Value) {
            amount.Value--;
            Debug.Log(this + " activated!");

            float timeStep = 0;

            int numCells = 0;

            FieldController.Instance.GetField().ForEveryActiveInnerCell(cell => {
                if(cell.pToken != null && cell.pTopElement == cell.pToken && cell.pToken.ElementType == Config.Instance.match3Data.tokenElementType) {
                    ++numCells;
                }
            });

            // Rounds up: 7 matching tokens with cellsPerSpawn 3 give 3 insertions, and a single
            // token still gives 1.
            int numSpawns = Mathf.CeilToInt((float)numCells / (float)cellsPerSpawn);

            for(int i = 0; i < numSpawns; i++) {
                // The step grows even when a spawn is skipped, so 3 spawns always return 0.75.
                timeStep += 0.25f;

                ActiveCell targetCell = null;

                var availableCells = new System.Collections.Generic.List<ActiveCell>();

                // Rescans on every iteration so that cells marked busy by earlier spawns are
                // excluded; targetCell is still null during the scan, so every free matching cell
                // is collected.
                FieldController.Instance.GetField().ForEveryActiveInnerCell(cell => {
                    if(targetCell == null && !cell.IsBlocked && !cell.IsBusy && cell.pToken != null && cell.pTopElement == cell.pToken && cell.pToken.ElementType == Config.Instance.match3Data.tokenElementType) {
                        availableCells.Add(cell);
                    }
                });

                if(availableCells.Count == 0) {
                    continue;
                }

                availableCells.Shuffle();

                targetCell = availableCells.First();

                // Marking the cell busy before the delayed callback keeps later iterations from
                // choosing the same cell.
                targetCell.IsBusy = true;

                if(targetCell != null) {
                    var delaySeq = DOTween.Sequence().AppendInterval(delay + timeStep);
                    delaySeq.OnComplete(()=>{
                        var colorType = targetCell.pToken.ColorType;

                        targetCell.pToken.Kill();

                        var go =  elementPrefabs[Random.Range(0, elementPrefabs.Length)].Instantiate();

                        var insertedElement = targetCell.InsertElementFromGameObject(go);

                        // Colourless inserted elements stay colourless; all others take on the
                        // removed token's colour.
                        if(insertedElement.ColorType != Config.Instance.match3Data.noColor) {
                            insertedElement.ColorType = colorType;
                        }

                        if(insertionSound != null) {
                            insertionSound.PlayAt(insertedElement.Transform.position);
                        }

                        if(insertionFX != null) {
                            var effect = insertionFX.Instantiate();

                            effect.transform.SetParent(insertedElement.Transform.parent, false);
                            effect.transform.localPosition = insertedElement.Transform.localPosition;
                        }
                    });
                }
            }

            return timeStep;
        }

        return 0;
    }
}
