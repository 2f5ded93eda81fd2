/*
 * When a ball hits the net while its basket is not active, calls ActivateBasket(true) on that
 * basket.
 */
using UnityEngine;

public class Net : MonoBehaviour {

    [SerializeField]
    private Basket _myBasket;

    private void OnCollisionEnter2D(Collision2D collision) {

        if (!_myBasket.IsActive) {
            if (collision.gameObject.CompareTag(TagsManager.Ball)) {

                _myBasket.ActivateBasket(true);
            }
        }

    }

}
