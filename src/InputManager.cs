/*
 * Routes each frame's mouse and keyboard input to one of two handlers: when currentUI_InputHander
 * is set it receives every event, otherwise playerInputHandler does. Before the game starts, or
 * while it is paused, a left or right press also spawns a click effect at the cursor, which is
 * destroyed after one real-time second so it still goes away when the time scale is zero. Update
 * does nothing until Init has found the Canvas raycaster. Movement axes are stored in playerDir
 * for other code to read, and key presses are passed on as KeyDown calls.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake only; a later InputManager returns early and leaves this pointing at
    /// the first one.
    /// </summary>
    public static InputManager instance;

    /// <summary>
    /// Not serialized, so the inspector cannot set it; Awake sets it to 1 on the instance only.
    /// </summary>
    [System.NonSerialized]
    public float progress;
    /// <summary>
    /// Only x and z are written, from raw axes (-1, 0 or 1 for keys), and only while no UI handler
    /// is set and a player handler exists; otherwise it keeps its last value.
    /// </summary>
    public Vector3 playerDir = Vector3.zero;
    GraphicRaycaster graphicRaycaster;

    public IInputHandler playerInputHandler;
    /// <summary>
    /// When non-null, this takes every mouse, wheel and key event, and the player handler gets
    /// none.
    /// </summary>
    public IInputHandler currentUI_InputHander;

    [SerializeField]
    GameObject VFX_Click;
    


    void Awake()
    {

        if (instance == null)
        {
            instance = this;
        }
        else return;

        this.progress = 1.0f;
    }


    void Update()
    {
        if (graphicRaycaster == null) return;

        if (Input.GetMouseButtonDown(0))
        {
            if (DataManager.instance.inGameStarted == false)
            {
                Vector3 spawn = Input.mousePosition;
                // For ScreenToWorldPoint, z is the distance in front of the camera, so the effect
                // appears 0.9 units from it.
                spawn.z = 0.9f;
                Vector3 result = Camera.main.ScreenToWorldPoint(spawn);
                DestroyUnscaledTime(Instantiate(VFX_Click, result, Camera.main.transform.rotation, transform), 1.0f);
            }
            else if (DataManager.instance.inGamePaused == true)
            {
                Vector3 spawn = Input.mousePosition;
                spawn.z = 0.9f;
                // While paused, the position comes from the camera named "UI Camera", but the
                // rotation still comes from the main camera.
                Vector3 result = GameObject.Find("UI Camera").GetComponent<Camera>().ScreenToWorldPoint(spawn);
                DestroyUnscaledTime(Instantiate(VFX_Click, result, Camera.main.transform.rotation, transform), 1.0f);
            }

            if (currentUI_InputHander != null)
            {
                currentUI_InputHander.MouseDown(0);
            }
            else if (playerInputHandler != null)
            {
                playerInputHandler.MouseDown(0);
            }
        }

        if (Input.GetMouseButton(0))
        {
            if (currentUI_InputHander != null)
            {
                currentUI_InputHander.MouseHold(0);

            }
            else if (playerInputHandler != null)
            {
                playerInputHandler.MouseHold(0);
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (currentUI_InputHander != null)
            {
                currentUI_InputHander.MouseUp(0);
            }
            else if (playerInputHandler != null)
            {
                playerInputHandler.MouseUp(0);
            }
        }

        // Wheel input gives at most one call per direction per frame, however large the scroll
        // delta is.
        if (Input.mouseScrollDelta.y > 0)
        {
            if (currentUI_InputHander != null)
            {
                currentUI_InputHander.MouseWheelUp();

            }
            else if (playerInputHandler != null)
            {
                playerInputHandler.MouseWheelUp();
            }
        }
        if (Input.mouseScrollDelta.y < 0)
        {
            if (currentUI_InputHander != null)
            {
                currentUI_InputHander.MouseWheelDown();
            }
            else if (playerInputHandler != null)
            {
                playerInputHandler.MouseWheelDown();
            }
        }

        if (Input.GetMouseButtonDown(1))
        {
            if (DataManager.instance.inGameStarted == false)
            {
                Vector3 spawn = Input.mousePosition;
                spawn.z = 0.9f;
                Vector3 result = Camera.main.ScreenToWorldPoint(spawn);
                DestroyUnscaledTime(Instantiate(VFX_Click, result, Camera.main.transform.rotation, transform), 1.0f);
            }
            else if (DataManager.instance.inGamePaused == true)
            {
                Vector3 spawn = Input.mousePosition;
                spawn.z = 0.9f;
                Vector3 result = GameObject.Find("UI Camera").GetComponent<Camera>().ScreenToWorldPoint(spawn);
                DestroyUnscaledTime(Instantiate(VFX_Click, result, Camera.main.transform.rotation, transform), 1.0f);
            }

            if (currentUI_InputHander != null)
            {
                currentUI_InputHander.MouseDown(1);
            }
            else if (playerInputHandler != null)
            {
                playerInputHandler.MouseDown(1);
            }
        }

        if (Input.GetMouseButton(1))
        {
            if (currentUI_InputHander != null)
            {
                currentUI_InputHander.MouseHold(1);

            }
            else if (playerInputHandler != null)
            {
                playerInputHandler.MouseHold(1);
            }
        }

        if (Input.GetMouseButtonUp(1))
        {
            if (currentUI_InputHander != null)
            {
                currentUI_InputHander.MouseUp(1);

            }
            else if (playerInputHandler != null)
            {
                playerInputHandler.MouseUp(1);
            }
        }


        // Key handling only starts once the mouse events for this frame have been sent.
        if (currentUI_InputHander == null)
        {
            if (playerInputHandler != null)
            {
                playerDir.x = Input.GetAxisRaw("Horizontal");
                playerDir.z = Input.GetAxisRaw("Vertical");

                if (Input.GetKeyDown(KeyCode.Space))
                {
                    playerInputHandler.KeyDown(KeyCode.Space);
                }

                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    playerInputHandler.KeyDown(KeyCode.Escape);
                }

                if (Input.GetKeyDown(KeyCode.T))
                {
                    playerInputHandler.KeyDown(KeyCode.T);
                    return;
                }
            }
        }
        else
        {
            // In UI mode the else-if chain handles one key per frame, checked in this order:
            // Escape, then Space, then Return.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                currentUI_InputHander.KeyDown(KeyCode.Escape);
                return;
            }
            else if (Input.GetKeyDown(KeyCode.Space))
            {
                currentUI_InputHander.KeyDown(KeyCode.Space);
                return;
            }
            else if (Input.GetKeyDown(KeyCode.Return))
            {
                currentUI_InputHander.KeyDown(KeyCode.Return);
            }
        }
    }

    /// <summary>
    /// The coroutine runs on this component, so deactivating or destroying this object stops it
    /// before Destroy is called.
    /// </summary>
    public void DestroyUnscaledTime(GameObject obj, float delay)
    {
        StartCoroutine(DestroyUnscaledRoutine(obj, delay));
    }

    IEnumerator DestroyUnscaledRoutine(GameObject obj, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        Destroy(obj);
    }

    /// <summary>
    /// Must be called after a scene with a GameObject named "Canvas" that has a GraphicRaycaster is
    /// loaded; until then Update returns at once.
    /// </summary>
    public void Init()
    {
        graphicRaycaster = GameObject.Find("Canvas").GetComponent<GraphicRaycaster>();
    }
}
