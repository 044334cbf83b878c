/*
 * Object pool that pre-instantiates copies of a prototype under this transform and hands them out
 * on request. createObject reuses a queued inactive copy, or makes a new one when the queue is
 * empty, so the pool only grows. destroyObject puts an object back under the pool, restores the
 * prototype's local position and scale, deactivates it and queues it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour 
{
    public GameObject prototype;
    public int initiateNumber = 50;


    protected Queue<GameObject> queue = new Queue<GameObject>();
    protected Transform selfTransform;
	
	protected Vector3 defaultPosition;
	protected Vector3 defaultScale;
    

	void Start ()
    {
        Initial();
    }

    protected void Initial()
    {
        // The defaults and selfTransform must be captured before the loop, because
        // createNewPoolObject reads all three.
        defaultPosition = prototype.transform.localPosition;
        defaultScale = prototype.transform.localScale;
        selfTransform = transform;
        for (int i = 0; i < initiateNumber; i++)
        {
            queue.Enqueue(createNewPoolObject());
        }
    }

	public GameObject createObject()
	{
        GameObject result;
		if( queue.Count > 0 )
		{
			result = queue.Dequeue();
		}
		else
		{          
            // An empty queue does not block; a new copy is added, and it joins the pool when it is
            // later returned through destroyObject.
            result = createNewPoolObject();
		}

        result.SetActive(true);

        return result;
	}
	
	public void destroyObject(GameObject deadObject)
	{
		// Any object passed here is queued, whether or not it came from this pool.
		deadObject.transform.parent = selfTransform;
		deadObject.transform.localScale = defaultScale;
		deadObject.transform.localPosition = defaultPosition;
        deadObject.SetActive(false);
        queue.Enqueue(deadObject);
	}

    private GameObject createNewPoolObject()
    {        
        GameObject result = Instantiate(prototype);
        result.transform.parent = selfTransform;
        result.name = prototype.name;
        result.transform.localPosition = defaultPosition;
        result.transform.localScale = defaultScale;
        result.SetActive(false);
        return result;
    }
    
}
