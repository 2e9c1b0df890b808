/*
 * Reads the device location once at start-up, stores the last fix and stops the service; if
 * location is disabled, times out or fails, locationInfo keeps its default.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GGPS : MonoBehaviour
{
	public LocationInfo locationInfo { set; get;}

	public int MAX_WAIT = 20;

	IEnumerator Start()
	{
		if(Input.location.isEnabledByUser == false)
		{
			yield break;
		}

		Input.location.Start();

		int maxWait = 0;

		// The counter rises before each test, so with MAX_WAIT 20 at most 19 one-second waits run
		// before the time-out.
		while(Input.location.status == LocationServiceStatus.Initializing && MAX_WAIT > ++maxWait)
		{
			yield return new WaitForSeconds(1);
		}

		if(MAX_WAIT <= maxWait)
		{
			Debug.Log("GGPS Time Out");

			Input.location.Stop();

			yield break;
		}

		if(Input.location.status == LocationServiceStatus.Failed)
		{
			Debug.Log("GGPS Unable to determine device location");

			Input.location.Stop();

			yield break;
		}

		this.locationInfo = Input.location.lastData;

		Input.location.Stop();
	}
}
