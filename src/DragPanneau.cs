/*
 * Lets the player pull a sign hanging from ropes and watch it swing back. On press the sign is
 * reparented beside its holder and follows the pointer each frame, with every rope stretched to
 * the gap. On release, a running UI animation or a second touch, its pose is handed back to the
 * original parent and ReleaseRope eases it to the rest pose that the first Init recorded.
 * Disabling stops the easing and snaps straight to that pose.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class DragPanneau : MonoBehaviour,  IPointerDownHandler, IPointerUpHandler {

	UI _ui;

	UI ui
	{
		get{
			if (_ui == null)
			{
				_ui = FindObjectOfType<UI>();
			}
			return _ui;
		}
	}

	public RectTransform panneauHolder;
	public RectTransform[] cordes = new RectTransform[0];
	Transform initParent;
	public RectTransform panneau;
	public Canvas canvas;

	IEnumerator ropeAnim;

	bool first = true;

	bool dragOn;
	Quaternion initRot;
	Vector3 initPos;
	Vector2 initOffsetMin;
	Vector2 initOffsetMax;
	float initSizeY;
	Vector2 initDist;

	Vector3 startPos;
	Vector3 curPos;

	public float distDrag;
	float maxDragDist = 300f;

	public AnimationCurve rotCurve = AnimationCurve.Linear(0,0,1,1);
	public AnimationCurve lerpCurve = AnimationCurve.Linear(0,0,1,1);

	/// <summary>
	/// The first call records the rest pose and later calls restore it; cordes needs at least one
	/// entry because its first rope supplies the rest length.
	/// </summary>
	void Init()
	{
		if (first)
		{
			initParent = panneau.parent;
			initRot = initParent.localRotation;
			initPos = panneau.localPosition;
			initOffsetMin = panneau.offsetMin;
			initOffsetMax = panneau.offsetMax;
			initSizeY = cordes[0].sizeDelta.y;
			first = false;
		}
		else 
		{
			panneau.SetParent(initParent);
			initParent.localRotation = panneau.localRotation = initRot;
			// A single-rope sign swings this object too, and ReleaseRope lands it on initRot.
			if (cordes.Length == 1)
			{
				transform.localRotation = initRot;
			}
			panneau.localPosition = initPos;
			panneau.offsetMin = initOffsetMin;
			panneau.offsetMax = initOffsetMax;
			foreach(RectTransform r in cordes)
			{
				r.sizeDelta = new Vector2 (r.sizeDelta.x, initSizeY);
			}
		}
	}

	void OnEnable()
	{
		if (first)
		{
			Init();
		}
	}
	
	void OnDisable()
	{
		dragOn = false;
		if (ropeAnim != null)
		{
			StopCoroutine(ropeAnim);
			ropeAnim = null;
		}

		Init();
	}

	void Update()
	{

		if (ui.inAnim || Input.touchCount > 1)
		{
			if (dragOn)
			{
				initParent.localRotation = panneau.localRotation;
				panneau.SetParent(initParent);
				// Ends the drag as a release would, so a transition or pinch never leaves the sign
				// detached from its parent.
				StartCoroutine(ropeAnim = ReleaseRope());
				distDrag = 0f;
				dragOn = false;
				return;
			}
		}

		if (dragOn)
        {
			// Dividing out scaleFactor measures distances in canvas units, so the 300 limit does
			// not depend on screen resolution.
			curPos = Input.mousePosition / canvas.scaleFactor;
			distDrag = Vector3.Distance(startPos,curPos);

			Vector3 mPos = new Vector3 (canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition).x, canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition).y, canvas.transform.position.z);
			if (distDrag >= maxDragDist)
			{
				Vector3 startPosW = new Vector3 (canvas.worldCamera.ScreenToWorldPoint(startPos * canvas.scaleFactor).x, canvas.worldCamera.ScreenToWorldPoint(startPos * canvas.scaleFactor).y, canvas.transform.position.z);
				// Beyond the limit the sign sits on the line from the press point toward the
				// pointer, 300 canvas units out, scaled to world by the canvas scale; a pointer
				// 450 units away still leaves it 300 away.
				panneau.position = startPosW + (((mPos - startPosW)).normalized * (maxDragDist * canvas.transform.localScale.x)) - new Vector3 (initDist.x, initDist.y, 0f);
			}
			else
			{
				panneau.position = mPos - new Vector3 (initDist.x, initDist.y, 0f);
			}

			// Uses the rotation that turns the holder's down direction onto the holder-to-sign
			// direction, so the sign leans along the ropes.
			panneau.localRotation = Quaternion.FromToRotation(- panneauHolder.transform.up , panneau.position - panneauHolder.position);

			foreach(RectTransform r in cordes)
			{
				r.sizeDelta = new Vector2 (r.sizeDelta.x, Vector2.Distance(panneauHolder.localPosition, panneau.localPosition));
			}
		}
	}

   public void OnPointerDown(PointerEventData eventData)
    {
		if (ui.inAnim || Input.touchCount > 1)
		{
			return;
		}
		startPos = Input.mousePosition / canvas.scaleFactor;

		if (ropeAnim != null)
		{
			StopCoroutine(ropeAnim);
			ropeAnim = null;
		}

		// Keeping the grab offset stops the sign jumping to put its pivot under the pointer.
		initDist = canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition) - panneau.position;
		panneau.SetParent(panneauHolder.parent);
        dragOn = true;
    }
    public void OnPointerUp(PointerEventData eventData)
    {

		if (ui.inAnim || dragOn == false)
		{
			return;
		}
		// Copying the drag rotation onto the original parent before reparenting lets ReleaseRope
		// swing that parent back from where the sign was left.
		initParent.localRotation = panneau.localRotation;
		panneau.SetParent(initParent);
					
		StartCoroutine(ropeAnim = ReleaseRope());
		distDrag = 0f;
        dragOn = false;
    }

	IEnumerator ReleaseRope()
	{
		Quaternion Rfrom = initParent.localRotation;
		Quaternion Rto = initRot;
		Vector3 Pfrom = panneau.localPosition;
		Vector3 Pto = initPos;
		Vector2 OMaxFrom = panneau.offsetMax;
		Vector2 OMaxTo = initOffsetMax;
		Vector2 OMinFrom = panneau.offsetMin;
		Vector2 OMinTo = initOffsetMin;
		float Sfrom = cordes[0].sizeDelta.y;
		float Sto = initSizeY;
		float time = 3f;
		float lerp = 0f;

		while (lerp < 1)
		{
			// Rotation follows rotCurve over the full 3 s, while position, offsets and rope length
			// feed lerp times 4 into lerpCurve, so their input reaches 1 after 0.75 s.
			lerp += 1f/time * Time.deltaTime;
			initParent.localRotation = new Quaternion(Rfrom.x + ((Rto.x - Rfrom.x) * rotCurve.Evaluate(lerp)), Rfrom.y + ((Rto.y - Rfrom.y) * rotCurve.Evaluate(lerp)), Rfrom.z + ((Rto.z - Rfrom.z) * rotCurve.Evaluate(lerp)), Rfrom.w + ((Rto.w - Rfrom.w) * rotCurve.Evaluate(lerp)));
			panneau.localPosition = Pfrom + ((Pto - Pfrom) * lerpCurve.Evaluate(lerp * 4f));
			panneau.offsetMax = OMaxFrom + ((OMaxTo - OMaxFrom) * lerpCurve.Evaluate(lerp * 4f));
			panneau.offsetMin = OMinFrom + ((OMinTo - OMinFrom) * lerpCurve.Evaluate(lerp * 4f));
			if (cordes.Length == 1)
			{
				transform.localRotation = new Quaternion(Rfrom.x + ((Rto.x - Rfrom.x) * rotCurve.Evaluate(lerp)), Rfrom.y + ((Rto.y - Rfrom.y) * rotCurve.Evaluate(lerp)), -5f * Rfrom.z + ((Rto.z - -5f * Rfrom.z) * rotCurve.Evaluate(lerp)), Rfrom.w + ((Rto.w - Rfrom.w) * rotCurve.Evaluate(lerp)));
			}
			foreach(RectTransform r in cordes)
			{
				r.sizeDelta = new Vector2 (r.sizeDelta.x, Sfrom + ((Sto - Sfrom) * lerpCurve.Evaluate(lerp * 4f)));
			}
			yield return 0;
		}
		ropeAnim = null;
	}
}
