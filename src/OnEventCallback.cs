using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class OnEventCallback : EventManagerComponent
{
	// for removing action on further trigger calls
	UnityEngine.Events.UnityAction currentAction;

	/// <summary>
	/// Replaces the listener from the previous trigger so that the button runs only the latest
	/// payload action. Listeners added elsewhere stay.
	/// </summary>
	public override void TriggerFunction(EventPayload payload)
	{
		base.TriggerFunction(payload);

		if(currentAction != null)
        {
			GetComponent<Button>().onClick.RemoveListener(currentAction);
        }

		// Get action
		var action = payload.GetPayloadData<UnityEngine.Events.UnityAction>(false);

		// Add action to button
		GetComponent<Button>().onClick.AddListener(action);

		// set current action
		currentAction = action;
	}
}
