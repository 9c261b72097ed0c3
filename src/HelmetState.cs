/*
 * Helmet visor states: None as the zero default, then Opening, Open, Closed, Closing.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum HelmetState {
    None, Opening, Open, Closed, Closing
}
