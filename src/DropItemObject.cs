/*
 * Animates a dropped item. ItemAppear places it at a point, sets one of the serialized sprites and
 * tweens it in a short arc to a random spot nearby. itemDisappear flies it to the player and hides
 * it once the flight ends.
 */
using DG.Tweening;
using UnityEngine;

public class DropItemObject : MonoBehaviour
{
    [SerializeField] private SpriteRenderer item;
    [SerializeField] private Sprite[] itemSprite;

    private Sequence dropItem, getItem;

    public void ItemAppear(Vector3 enemyTrf, int spriteNum)
    {
        float RandomX = Random.Range(-5f, 5f);
        float RandomY = Random.Range(-2f, 2f);


        transform.position = enemyTrf;
        item.sprite = itemSprite[spriteNum];


        // The old sequence is killed before a new one is built, so two tweens never drive the
        // position at once. SetAutoKill(false) keeps the sequence alive so Restart can replay it.
        dropItem?.Kill();
        // X moves over 0.5 s. Y rises 2 units in the first 0.25 s, then drops to the random offset
        // in the last 0.25 s. The final callback copies y into z.
        dropItem = DOTween.Sequence().SetAutoKill(false)
            .Append(transform.DOMoveX(enemyTrf.x + RandomX, 0.5f))
            .SetEase(Ease.Linear)
            .Join(transform.DOMoveY(enemyTrf.y + 2, 0.25f))
            .SetEase(Ease.OutQuart)
            .Insert(0.25f, transform.DOMoveY(enemyTrf.y + RandomY, 0.25f).SetEase(Ease.InQuart))
            .AppendCallback(() => transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.y));

        this.gameObject.SetActive(true);
        dropItem.Restart();
    }

    public void itemDisappear(Vector3 playerTrf)
    {
        float xDis = Mathf.Abs(transform.position.x - playerTrf.x);

        getItem?.Kill();
        getItem = DOTween.Sequence().SetAutoKill(false)
            .Append(transform.DOMove(new Vector3(playerTrf.x, playerTrf.y, 0), xDis / 30))
            .SetEase(Ease.Linear);
        getItem.Restart();
        // The duration is the x distance divided by 30, so a gap of 6 units takes 0.2 s.
        // HideObject is invoked after the same delay.
        Invoke("HideObject", xDis / 30);
    }

    public void HideObject()
    {
        CancelInvoke("HideObject");
        this.gameObject.SetActive(false);
    }
}
