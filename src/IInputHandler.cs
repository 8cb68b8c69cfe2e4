/*
 * Callbacks for mouse button, wheel and key input; buttons and keys each get down, hold and up
 * phases.
 */
using UnityEngine;

public interface IInputHandler
{
    void MouseDown(int button);

    void MouseHold(int button);

    void MouseUp(int button);

    void MouseWheelUp();

    void MouseWheelDown();

    void KeyDown(KeyCode keyCode );

    void KeyHold(KeyCode keyCode );

    void KeyUp(KeyCode keyCode );
}
