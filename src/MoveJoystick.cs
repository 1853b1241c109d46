using UnityEngine;
using UnityEngine.EventSystems;

public class MoveJoystick : MonoBehaviour ,IPointerUpHandler, IDragHandler, IPointerDownHandler {

    public int movementRange;
    public RectTransform buttonBack;
    
    public RectTransform buttonKnob;

    /// <summary>
    /// Static so Controller can read it without a reference. Only one joystick's input is ever
    /// kept.
    /// </summary>
    public static Vector2 direction;
    public static float angle;

    public static MoveJoystick instance;

    private void Awake()
    {
        instance = this;
    }



    /// <summary>
    /// Unity also calls Reset in the editor when the component is reset. ResetJoystick does the
    /// same at runtime.
    /// </summary>
    public void Reset()
    {
        buttonKnob.position = buttonBack.position;
        direction = Vector2.zero;


    }

    /// <summary>
    /// direction is always unit length or zero, so a small drag pushes as hard as a full one. A
    /// zero offset keeps the previous direction.
    /// </summary>
    void MoveKnob(PointerEventData data)
    {

        // Variable to store touch position
        Vector2 moveTouchPos = data.position;

        // Variable to store the knob position 
        Vector2 knobPos = buttonBack.position;

        // Calculate direction for knob
        Vector2 knobDir = moveTouchPos - knobPos;

        // If we have big enough movement (greater that 0) we do the calcs
        if (knobDir.sqrMagnitude > 0)
        {
            // If the direction is greater than the max 
            // movement set the movetouch position     
            // to be the button back position plus the normalized direction times max movement  
            if (knobDir.magnitude > movementRange)
            {
                // With movementRange 100 and a touch 150 px to the right, the knob sits 100 px to
                // the right.
                moveTouchPos = (knobPos + knobDir.normalized * movementRange);
            }

            // Set the knob position to be the move touch position
            buttonKnob.position = moveTouchPos;

            // Store the normalized direction in the direction variable
            direction = knobDir.normalized;

            // Store angle in degrees
            angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

        }

    }



    public void OnDrag(PointerEventData eventData)
    {
        MoveKnob(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        MoveKnob(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        buttonKnob.position = buttonBack.position;
        direction = Vector2.zero;
    }

    public void ResetJoystick()
    {
        buttonKnob.position = buttonBack.position;
        direction = Vector2.zero;
    }

}
