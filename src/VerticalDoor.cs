using UnityEngine;

/// <summary>
/// A door that slides up to open (Activate) and down to close (Deactivate), over time.
/// </summary>
public class VerticalDoor : MonoBehaviour
{
	[Tooltip("How far the door rises when open")]
	public float openHeight = 4f;
	[Tooltip("Metres a second")]
	public float speed = 4f;

	Vector3 closedPos;
	bool open;

	void Awake()
	{
		closedPos = transform.localPosition;
	}

	public void Activate()
	{
		open = true;
	}

	public void Deactivate()
	{
		open = false;
	}

	void Update()
	{
		Vector3 target = closedPos + (open ? Vector3.up * openHeight : Vector3.zero);
		transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, speed * Time.deltaTime);
	}
}
