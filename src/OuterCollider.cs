/*
 * Passes a ball's collision with this collider on to its basket's scale animation, and ignores
 * other objects.
 */
using UnityEngine;

public class OuterCollider : MonoBehaviour {

	private void OnCollisionEnter2D (Collision2D collision) {
		
		if (!collision.gameObject.CompareTag (TagsManager.Ball)) {
			return;
		}
		
		//FEEDBACK PLAYER - play ui scale animation
		_myBasket.PlayScaleAnimation();
	
	}

	[SerializeField]
	private Basket _myBasket;
}
