/*
 * Abstract MonoBehaviour base that declares no members of its own.
 */
using UnityEngine;

public abstract class BallSkinUI : MonoBehaviour
{
    
}
