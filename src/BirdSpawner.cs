/*
 * Spawns decorative birds forever: Start begins a coroutine chain that waits a random delay
 * between minDelay and maxDelay, builds one bird, then schedules itself again. Each bird starts
 * just off one side of the screen and heads just off the other, with both points converted to
 * world space through cam3D at depth 5. AnimBird moves the bird along that line, eased by curve,
 * swaps between two sprites to flap, and destroys it on arrival.
 */
using UnityEngine;
using System.Collections;

public class BirdSpawner : MonoBehaviour {

	public Camera cam3D;
	public GameObject prefab_bird;
	public Transform parent;
	public Sprite[] birdSprites;

	public float minScale = 0.2f;
	public float maxScale = 1f;
	public float minDelay = 0.5f;
	public float maxDelay = 5f;
	public float minFlySpeed = 2f;
	public float maxFlySpeed = 10f;

	public AnimationCurve curve = AnimationCurve.Linear(0,0,1,1);

	// Use this for initialization
	void Start () {
		StartCoroutine(DelayBird(Random.Range(minDelay,maxDelay)));
	}


	IEnumerator DelayBird(float delay){
		yield return new WaitForSeconds(delay);
		GenerateBird();
		StartCoroutine(DelayBird(Random.Range(minDelay,maxDelay)));
	}


	void GenerateBird(){

		GameObject bird = (GameObject)Instantiate(prefab_bird,Vector3.zero,Quaternion.identity);

		// With dir -1 the bird enters past the right edge and flies left, and the negative x scale
		// below mirrors its sprite.
		int dir = Random.Range(0,100) < 50 ? -1 : 1;

		int x = dir == -1 ? Screen.width + 10 : -10;

		float y = Random.Range(1f/3f*Screen.height,2f/3f*Screen.height);

		Vector3 screenPos = new Vector3(x,y,5);
		bird.transform.SetParent(parent);
		Vector3 from = cam3D.ScreenToWorldPoint(screenPos);
		bird.transform.position = from;

		float s = Random.Range(minScale,maxScale);
		bird.transform.localScale = new Vector3(s * dir,s,s);
        bird.transform.localRotation = Quaternion.identity;
		x = dir == -1 ? -10 : Screen.width + 10;
		y = Random.Range(1f/3f*Screen.height,2f/3f*Screen.height);

		screenPos = new Vector3(x,y,5);
		Vector3 to = cam3D.ScreenToWorldPoint(screenPos);

		StartCoroutine(AnimBird(bird,to));
	}

	IEnumerator AnimBird(GameObject bird,Vector3 to){
		Vector3 from = bird.transform.position;
		// This is a duration in seconds: lerp gains deltaTime/timeAnim each frame, and the wings
		// swap every 5% of progress, e.g. every 0.2 s for a 4 s flight.
		float timeAnim = Random.Range(minFlySpeed,maxFlySpeed);

		float lerp = 0;
		float wingDelay = 0;

		while(lerp < 1){
			lerp += 1f/timeAnim* Time.deltaTime;

			wingDelay += 1f/timeAnim * Time.deltaTime;
			if(wingDelay > 0.05f){
				SpriteRenderer s = bird.GetComponent<SpriteRenderer>();
				s.sprite = s.sprite == birdSprites[0] ? birdSprites[1] : birdSprites[0];
				wingDelay = 0;
			}


			bird.transform.position = from + (to - from) * curve.Evaluate(lerp);
			yield return 0;
		}

		Destroy(bird);
	}


}
