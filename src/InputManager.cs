/*
 * Polls the keyboard each frame and republishes the input through EventCenter. The constructor
 * hooks InputUpdate into MonoMgr's update, so polling begins when Instance is first read, but no
 * events are sent until StartOrCloseInputManager(true). On each active frame it sends key events
 * for a fixed set of keys and both raw axes, in the order written.
 */
using UnityEngine;

public class InputManager : BaseManager<InputManager>
{
    private bool isStart;

    private InputManager() 
    {
        MonoMgr.Instance.AddUpdateListener(InputUpdate);
    }

    public void StartOrCloseInputManager(bool isStart)
    {
        this.isStart = isStart;
    }

    private void InputUpdate()
    {
        if (!isStart)
        {
            return;
        }

        CheckKeyCode(KeyCode.J);

        CheckKeyCode(KeyCode.K);

        CheckKeyCode(KeyCode.Space);

        CheckKeyCode(KeyCode.LeftShift);

        // Sent on every active frame, even when the value is 0. Raw keyboard axes are -1, 0 or 1,
        // with no smoothing.
        EventCenter.Instance.EventTrigger<float>(E_EventType.E_Input_Horizontal,Input.GetAxisRaw("Horizontal"));

        EventCenter.Instance.EventTrigger<float>(E_EventType.E_Input_Vertical,Input.GetAxisRaw("Vertical"));

        CheckKeyCode(KeyCode.B);
        CheckKeyCode(KeyCode.N);

        CheckKeyCode(KeyCode.Alpha1);
        CheckKeyCode(KeyCode.Alpha2);
        CheckKeyCode(KeyCode.Alpha3);
        CheckKeyCode(KeyCode.Alpha4);

        CheckKeyCode(KeyCode.Escape);

        CheckKeyCode(KeyCode.F);

        CheckKeyCode(KeyCode.E);
    }

    /// <summary>
    /// In the frame a key goes down, both E_Keyboard_Down and E_Keyboard fire, because GetKey is
    /// also true then. While the key is held, E_Keyboard is sent every frame.
    /// </summary>
    private void CheckKeyCode(KeyCode keyCode)
    {
        if (Input.GetKeyDown(keyCode))
        {
            EventCenter.Instance.EventTrigger<KeyCode>(E_EventType.E_Keyboard_Down, keyCode);
        }
        if (Input.GetKeyUp(keyCode))
        {
            EventCenter.Instance.EventTrigger<KeyCode>(E_EventType.E_Keyboard_Up, keyCode);
        }
        if (Input.GetKey(keyCode))
        {
            EventCenter.Instance.EventTrigger<KeyCode>(E_EventType.E_Keyboard, keyCode);
        }
    }

    /// <summary>
    /// Mouse counterpart of CheckKeyCode. It sends the button index (0 left, 1 right, 2 middle)
    /// with E_Mouse_Down, E_Mouse_Up and E_Mouse.
    /// </summary>
    private void CheckMouse(int mouseID)
    {
        if (Input.GetMouseButtonDown(mouseID))
        {
            EventCenter.Instance.EventTrigger<int>(E_EventType.E_Mouse_Down, mouseID);
        }
        if (Input.GetMouseButtonUp(mouseID))
        {
            EventCenter.Instance.EventTrigger<int>(E_EventType.E_Mouse_Up, mouseID);
        }
        if (Input.GetMouseButton(mouseID))
        {
            EventCenter.Instance.EventTrigger<int>(E_EventType.E_Mouse, mouseID);
        }
    }
} 
