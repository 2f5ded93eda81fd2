/*
 * Holds a serialized GameManager reference and defines no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReviveMenu : MonoBehaviour
{
    [SerializeField]
    private GameManager _gameManager;
}
