/*
 * Keeps a two-point LineRenderer stretched between origin and destination each frame, using each
 * transform's x scale as the width at that end.
 */
using UnityEngine;



public class line2pos : MonoBehaviour {

	private LineRenderer lineRenderer;
	private float counter;
	private float dist;
	
	public Transform origin;
	public Transform destination;
	
	public float lineDrawSpeed = 6f;
	

	// Use this for initialization
	void Start() {
		// Needs a LineRenderer on the same object, and origin and destination assigned, or Start
		// throws.
		lineRenderer = GetComponent<LineRenderer>();
		
		lineRenderer.SetPosition(0, origin.position);
		lineRenderer.SetWidth(0.45f,0.45f);
		
		dist = Vector3.Distance(origin.position, destination.position);
		
	}
	
	
	// Update is called once per frame
	void Update() {

		lineRenderer.SetPosition(0, origin.position);
		lineRenderer.SetPosition(1, destination.position);
		
		lineRenderer.SetWidth(origin.localScale.x,destination.localScale.x);
	}
}
