using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no behaviour; both Unity messages are empty.
/// </summary>
public class FacebookLogin : MonoBehaviour {

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }





}
