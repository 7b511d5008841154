/*
 * Shows or hides its GameObject on events. A bool payload sets the active state, inverted when
 * inverseToggle is set. A null payload, or one that fails to read as a bool, flips the current
 * state.
 */
using UnityEngine;

public class OnEventToggle : EventManagerComponent
{
    public bool initialState;
    // Inverts toggle action
    public bool inverseToggle;

	public override void TriggerFunction(EventPayload payload)
	{
		base.TriggerFunction(payload);

		if(payload == null)
        {
			Toggle();
			return;
        }

		bool objectState;
		try
		{
			objectState = payload.GetPayloadData<bool>(true);
		} catch
        {
			Toggle();
			return;
        }

		if (!inverseToggle)
		{
			gameObject.SetActive(objectState);
			initialState = true;
		}
		else
		{
			gameObject.SetActive(!objectState);
			initialState = false;
		}
	}

	public void Toggle()
	{
		startDisabled = false;

		// activeSelf is read before flipping, so initialState ends up holding the state from
		// before the toggle.
		bool state = gameObject.activeSelf;
		gameObject.SetActive(!state);
		initialState = state;
	}

	public void Toggle(bool enabled)
    {
		startDisabled = false;

		if (!inverseToggle)
		{
			gameObject.SetActive(enabled);
			initialState = true;
		}
		else
		{
			gameObject.SetActive(!enabled);
			initialState = false;
		}
	}
}
