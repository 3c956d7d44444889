using UnityEngine;

public class MobileInteractionController : Interaction
{
    private Vector2 touch0 = Vector2.zero;
    private Vector2 touch1 = Vector2.zero;

    private bool guiDown = false;


    public override void Check()
    {
        
#if UNITY_IOS || UNITY_ANDROID
        if ( GUIUtility.hotControl!=0 )
            return;

        if (Input.touchCount == 0)
            return;


        Touch t = Input.touches[0];





        Vector3 p = new Vector3(t.position.x,t.position.y,0);
        //touch began
        if (t.phase == TouchPhase.Began)
        {
            if (GUIUtility.hotControl == 0)
            {
                isDown = true;
                guiDown = false;
                DoClickDown(new InteractionEventArgs(p, 0f));
            }
            else
            {
                guiDown = true;
            }
        }
        //touch action
        if (t.phase == TouchPhase.Moved && isDown && GUIUtility.hotControl == 0)
        {
            if (Input.touchCount == 2)
            {
                DoPan(new InteractionEventArgs(p));
            }
            else
            {
                DoClickMove(new InteractionEventArgs(p));
            }
        }

        if (t.phase == TouchPhase.Ended )
        {
            isDown = false;
            if (!guiDown)
                DoClickUp(new InteractionEventArgs(p, 0f));
        }

        
#endif
    }



}
