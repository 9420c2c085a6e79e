// The stream running from the juicer's spout into the cup: startStream lets it thicken in, endStream thins it out
// and hides it.
using UnityEngine;

public class LiquidStream : Singleton<LiquidStream>
{
	public float speed = 5f;

	private Renderer rend;
	private Vector3 orgScale;
	private float flow;
	private bool streaming;

	void Start()
	{
		rend = GetComponent<Renderer>();
		orgScale = transform.localScale;
		rend.enabled = false;
	}

	void Update()
	{
		flow = Mathf.Lerp(flow, streaming ? 1f : 0f, Time.deltaTime * speed);
		transform.localScale = new Vector3(orgScale.x * flow, orgScale.y, orgScale.z * flow);
		rend.enabled = flow > 0.01f;
	}

	public void startStream()
	{
		streaming = true;
	}

	public void endStream()
	{
		streaming = false;
	}
}
