/*
 * Panel component that holds a serialized back button and runs no setup in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvalidNamePanel : MonoBehaviour {
    [SerializeField] private Button _backButton = null;

    private void Awake() {
    }
}
