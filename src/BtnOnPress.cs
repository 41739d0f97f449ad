/*
 * Fires OnPress on pointer-down, but only while the Selectable is interactable and active and the
 * AdvancedButton's ui is either absent or not animating. With autoBump set, enabling the object
 * starts a self-rescheduling coroutine that plays the UITweenRotation after 1.5 s and then every 3
 * to 5 s. PlayAnim plays the tween and the particles at the button, then restarts that chain 4 to
 * 6 s later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class BtnOnPress : MonoBehaviour, IPointerDownHandler{

	public Button.ButtonClickedEvent OnPress = new Button.ButtonClickedEvent();

	public Transform t_part;
	private ParticleSystem p_part; 

	UITweenRotation tr;

	public bool autoBump;
	IEnumerator animBump = null;

	Selectable s{
		get{return GetComponent<Selectable>();}
	}

	AdvancedButton adv{
		get{
			return GetComponent<AdvancedButton>();
		}
	}

	void OnEnable(){
		if(!autoBump)return;
		StartCoroutine(animBump = delayAnimBump(1.5f));
	}
	
	void OnDisable(){
		if(!autoBump)return;
		if(animBump != null){
			StopCoroutine(animBump);
			animBump = null;
		}
	}

	IEnumerator delayAnimBump(float delay){
		if(tr == null){
			tr = GetComponent<UITweenRotation>();
		}

		yield return new WaitForSeconds(delay);
		tr.Play();
		animBump = null;
		// animBump is cleared first so that it always names the live coroutine, which OnDisable
		// and PlayAnim stop.
		StartCoroutine(animBump = delayAnimBump(Random.Range(3f,5f)));
	}

	public void OnPointerDown(PointerEventData eventData){

		if (s.IsInteractable() && s.IsActive()){
			if(adv.ui == null || !adv.ui.inAnim){
				OnPress.Invoke();
			}
		}
	}

	public void PlayAnim(){
		if(p_part == null){
			p_part = t_part.GetComponent<ParticleSystem>();
		}

		if(tr == null){
			tr = GetComponent<UITweenRotation>();
		}

		if(animBump != null && autoBump){
			StopCoroutine(animBump);
			animBump = null;
		}

		tr.Play();
		t_part.position = new Vector3(transform.position.x,transform.position.y,t_part.position.z);
		p_part.Play();

		if(autoBump){
			StartCoroutine(animBump = delayAnimBump(Random.Range(4f,6f)));
		}
	}
}
