/*
 * Raises OnGameOver when an object tagged as the ball leaves this trigger. With no subscriber,
 * nothing happens.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameOverIndicator : MonoBehaviour {

    public UnityAction OnGameOver;

    void OnTriggerExit2D(Collider2D collision) {
        if (collision.gameObject.tag == TagsManager.Ball) {
            if (OnGameOver != null) {
                OnGameOver();
            }
        }
    }

}
