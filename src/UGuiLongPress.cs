/*
 * Fires onLongPress once when a pointer stays down on this UI element for LONG_TAP_ACTION_TIME
 * seconds, playing a sound first. Pointer down sets a deadline and arms the component, Update
 * checks the deadline each frame, and pointer up cancels a press that has not yet fired.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UGuiLongPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public UnityEvent onLongPress = new UnityEvent();

    /// <summary>
    /// Setting this true directly reuses the last deadline, which is 0 before any press, so the
    /// event can fire on the next frame.
    /// </summary>
    public bool pressed { get; set; }

    private float time;
    private bool isCalled;

    void Update()
    {
		if (!isCalled && pressed && time <= Time.time)
		{
			SoundManager.Instance.PlaySe("SE03");
			onLongPress.Invoke();
			isCalled = true;
		}
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;
		isCalled = false;
        // The deadline is absolute game time: a press at 12.0 with a 0.5 setting fires at 12.5 or
        // later.
        time = Time.time + SystemSettings.Parameters.LONG_TAP_ACTION_TIME;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressed = false;
    }
}
