/*
 * A ball entering this trigger marks its basket's catch as not perfect.
 */
using UnityEngine;

public class BasketPerfection : MonoBehaviour
{
    [SerializeField]
    Basket _myBasket;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag(TagsManager.Ball))
        {
            _myBasket.SetNotPerfect();
        }
    }
}
