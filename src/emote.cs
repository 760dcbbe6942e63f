/*
 * Shows one queued emotion at a time. Other scripts set the emotion field. On the next frame the
 * cloud animator is in its "none" state, a known name fires the cloud's "emote" trigger and the
 * same-named trigger on the first child.
 */
using UnityEngine;


public class emote : MonoBehaviour {
    public string emotion;
    Animator cloud, emo;

	void Start () {
        cloud = GetComponent<Animator>();
        emo = transform.GetChild(0).GetComponent<Animator>();
    }
	
	void Update () {
		if (emotion != null) {
            if (cloud.GetCurrentAnimatorStateInfo(0).IsName("none")){
                string trig = null;
                switch (emotion) {
                    case "angry": trig = emotion; break;
                    case "omg": trig = emotion; break;
                    case "ho": trig = emotion; break;
                    case "cry": trig = emotion; break;
                    case "wah": trig = emotion; break;
                }
                if (trig != null) {
                    cloud.SetTrigger("emote");
                    emo.SetTrigger(trig);
                }
                // Cleared whether or not the name matched, so unknown names are dropped. While the
                // cloud is busy, the request waits and a newer assignment replaces it.
                emotion = null;
            }
        }
	}
}
