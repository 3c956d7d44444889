using UnityEngine;

/// <summary>
/// Mouse input: the left button gives the click phases, the wheel zooms and the right button
/// pans. Like the touch controller, it leaves the mouse alone while a GUI control is hot.
/// </summary>
public class DesktopInteractionController : Interaction
{
    private Vector3 lastPosition;

    public override void Check()
    {
        if (GUIUtility.hotControl != 0)
            return;

        Vector3 p = Input.mousePosition;
        bool moved = p != lastPosition;
        lastPosition = p;

        if (Input.GetMouseButtonDown(0))
        {
            isDown = true;
            DoClickDown(new InteractionEventArgs(p, 0f));
        }
        else if (Input.GetMouseButton(0) && isDown && moved)
        {
            DoClickMove(new InteractionEventArgs(p));
        }

        if (Input.GetMouseButtonUp(0))
        {
            isDown = false;
            DoClickUp(new InteractionEventArgs(p, 0f));
        }

        float wheel = Input.GetAxis("Mouse ScrollWheel");
        if (wheel != 0)
        {
            DoZoom(new InteractionEventArgs(wheel));
        }

        if (Input.GetMouseButton(1) && moved)
        {
            DoPan(new InteractionEventArgs(p));
        }
    }
}
