/*
 * Switches this drill's camera, its light and a sound effect on only while the player manager
 * reports an examined object that is an equipped item tool whose transform is this one, and off in
 * every other case. Update polls this at random intervals of 0.2 to 0.4 seconds. Each frame it
 * eases the child screen's local rotation toward a target that the on and off handlers set. Awake
 * must run first, because it finds the Player-tagged object and the children "Camera",
 * "CameraLight" and "IonDrillScreen".
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class IonDrill : MonoBehaviour
{
    /// <summary>
    /// Euler angles in degrees, applied as the screen's local rotation when the camera turns on.
    /// </summary>
    public Vector3 OpenCameraRotation = new Vector3(0, 90f, 0);
    private Transform _transform;
    private Camera _camera;
    private Transform cameraTransform;
    private Light cameraLight;
    private AudioSource cameraSoundFX;
    private Transform _screen;
    private PlayerManager playerManager;
    private ItemTool itemTool;
    private Quaternion defaultScreenLocalRotation;
    private float counter;
    /// <summary>
    /// The first poll waits just over 0.2 seconds, because counter starts at zero. After each poll
    /// this limit is drawn again.
    /// </summary>
    private float counterMax = 0.2f;
    private Quaternion targetScreenRotation;

    public virtual void Awake()
    {
        _transform = transform;
        itemTool = (ItemTool)_transform.GetComponent(typeof(ItemTool));
        var playerObject = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerManager = (PlayerManager)playerObject.GetComponent(typeof(PlayerManager));
        cameraTransform = (Transform)_transform.Find("Camera").GetComponent(typeof(Transform));
        _camera = (Camera)cameraTransform.GetComponent(typeof(Camera));
        cameraLight = (Light)_transform.Find("CameraLight").GetComponent(typeof(Light));
        cameraSoundFX = (AudioSource)cameraTransform.GetComponent(typeof(AudioSource));
        _screen = (Transform)_transform.Find("IonDrillScreen").GetComponent(typeof(Transform));
        // This is captured before any Update turns the screen, so it is the closed pose that
        // HandleCameraOff returns to.
        defaultScreenLocalRotation = _screen.localRotation;
    }

    public virtual void HandleCameraOff()
    {
        // The enabled check plays the sound only on a real change of state, not on every poll. The
        // target rotation is still set on every poll.
        if (_camera.enabled)
        {
            Debug.Log("IonDrill: turning camera off");
            _camera.enabled = false;
            cameraLight.enabled = false;
            cameraSoundFX.Play();
        }
        targetScreenRotation = defaultScreenLocalRotation;
    }

    public virtual void HandleCameraOn()
    {
        if (!_camera.enabled)
        {
            Debug.Log("IonDrill: turning camera on");
            _camera.enabled = true;
            cameraLight.enabled = true;
            cameraSoundFX.Play();
        }
        targetScreenRotation = Quaternion.Euler(OpenCameraRotation);
    }

    public virtual void Update()
    {
        if (counter > counterMax)
        {
            counter = 0;
            counterMax = UnityEngine.Random.Range(0.2f, 0.4f);
            
            if (playerManager.HasExamineObject())
            {
                if (playerManager.GetExamineObject().IsItemTool() && playerManager.GetExamineObject().IsItemEquipped())
                {
                    if (playerManager.GetExamineObject().GetTransform() == _transform)
                    {
                        HandleCameraOn();
                    }
                    else
                    {
                        HandleCameraOff();
                    }
                }
                else
                {
                    HandleCameraOff();
                }
            }
            else
            {
                HandleCameraOff();
            }
        }

        // Adding after the check means that a poll resets counter to zero and the next poll needs
        // a whole new interval.
        counter += Time.deltaTime;

        // With t = deltaTime * 4, a 60 fps frame gives t ≈ 0.067, so about 6.7% of the remaining
        // angle is covered each frame. This makes an easing curve rather than a fixed-time turn,
        // and frames longer than 0.25 s snap to the target.
        _screen.localRotation = Quaternion.Lerp(_screen.localRotation, targetScreenRotation, Time.deltaTime * 4);
    }

    public virtual void Main()
    {
        
    }
}
