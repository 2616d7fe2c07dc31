using UnityEngine;

/// <summary>
/// A worker's figure inside a unit model: it runs to a slot, then plays its work animation there
/// facing the slot's object; it holds the hand prop and the production bar, and reports the hits of
/// its work animation.
/// </summary>
[RequireComponent(typeof(Animator))]
public class WorkerController : MonoBehaviour
{
	/// <summary>
	/// Running speed in world units a second at a DesiredSpeed of 1.
	/// </summary>
	const float kRunSpeed = 400f;

	public GameObject bar;
	public SpriteRenderer itemSlot;

	private float desiredSpeed = 1f;
	private string animationType = "Idle";
	private int workerID;
	private Animator animator;

	private Transform model;
	private Transform target;
	private bool faceRight;
	private bool snapToZero;
	private bool isRunning;

	public float DesiredSpeed
	{
		get { return desiredSpeed; }
		set { desiredSpeed = value; }
	}

	void Awake()
	{
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// The animation played once the worker stands at its slot.
	/// </summary>
	public void SetAnimationType(string animationType)
	{
		this.animationType = animationType;
	}

	/// <summary>
	/// The hero this figure stands for.
	/// </summary>
	public void SetWorkerID(int workerID)
	{
		this.workerID = workerID;
	}

	/// <summary>
	/// Runs the model to the target's position.
	/// </summary>
	public void MoveTo(Transform target, bool faceRight)
	{
		Run(target, faceRight, false);
	}

	/// <summary>
	/// Runs the model to the target and settles it at the target's local zero.
	/// </summary>
	public void MoveToZero(Transform target, bool faceRight)
	{
		Run(target, faceRight, true);
	}

	/// <summary>
	/// The model is the root of the figure under the target (the caller parents it there), else the
	/// figure itself.
	/// </summary>
	private void Run(Transform target, bool faceRight, bool snapToZero)
	{
		model = transform;
		while (model.parent != null && model.parent != target)
		{
			model = model.parent;
		}
		if (model.parent != target)
		{
			model = transform;
		}

		this.target = target;
		this.faceRight = faceRight;
		this.snapToZero = snapToZero;
		isRunning = true;
		animator.SetBool("run", true);
		animator.CrossFade("Run", 0f);
	}

	void Update()
	{
		if (!isRunning)
		{
			return;
		}

		// The target is followed as it moves, as a mission slot does while the track scrolls.
		Vector3 toTarget = target.position - model.position;
		float step = kRunSpeed * desiredSpeed * Time.deltaTime;
		if (toTarget.magnitude <= step)
		{
			Arrive();
		}
		else
		{
			model.position = model.position + toTarget / toTarget.magnitude * step;
			Face(toTarget.x >= 0f);
		}
	}

	private void Arrive()
	{
		isRunning = false;
		if (snapToZero)
		{
			model.localPosition = Vector3.zero;
		}
		else
		{
			model.position = target.position;
		}

		Face(faceRight);
		animator.SetBool("run", false);
		animator.CrossFade(animationType, 0f);
	}

	/// <summary>
	/// The figure's parent carries the facing, as ActionController.ShowWorker sets it.
	/// </summary>
	private void Face(bool right)
	{
		Transform flip = transform.parent != null ? transform.parent : transform;
		flip.localScale = new Vector3(right ? 1f : -1f, 1f, 1f);
	}

	/// <summary>
	/// Animation event at the hit of the work animation: the slot's object reacts, and during a
	/// mission the hit damages the current node.
	/// </summary>
	public void OnHit()
	{
		InteractWorkerSlot slot = GetComponentInParent<InteractWorkerSlot>();
		if (slot != null)
		{
			slot.TriggerAnimation(animationType);
		}

		if (MissionMapController.HasInstance && MissionMapController.Instance.IsActive())
		{
			MissionMapController.Instance.HeroDoDamage(workerID, transform);
		}
	}
}
