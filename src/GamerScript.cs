/*
 * Controls the player's soft-body character on a stage: it reads device tilt, turns mouse or touch
 * input into dragging the body, launching it or scrolling the camera, and runs the jump state
 * machine. Its events arrive in order: the jelly's pre-created and created callbacks, then the GUI
 * mouse events. The jelly's creation snapshots the rope, each point's origin pose and each point's
 * offset from the centre. PrepareToJump, GameOver and the pause handler later restore those
 * snapshots. Per-frame hooks keep the decorative parts, velocity history, mass and idle alarm in
 * step with the physics body.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using static GameEntities;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GamerScript : CachedBehaviour
{
	/// <summary>
	/// Scales accelerometer x into degrees: a reading of 1 maps to 90 degrees, and tiltGravity
	/// divides by the same value to get back to a unit fraction.
	/// </summary>
	private const float ANGLE_PER_VECTOR = 90f;

	/// <summary>
	/// Minimum gap in seconds between two accepted collisions, checked by CanCollision against the
	/// time stored by SetCollision.
	/// </summary>
	private const float collisionDelay = 0.1f;

	/// <summary>
	/// Base jelly mass during a jump; GetFatCoeff adds between 0 and 1 to it.
	/// </summary>
	private const float NORMAL_MASS = 2.15f;

	/// <summary>
	/// Mass used while the body moves slower than one unit per second in a jump.
	/// </summary>
	private const float CRITICAL_MASS = 10f;

	private const string HIT_ANIM = "panda_hit01";

	private const string IDLE_ANIM = "panda_idle01";

	public JellySprite jelly;

	public GameObject bodyGO;

	public GameObject partsGO;

	public GameObject mouthGO;

	public GameObject rightHandGO;

	public Animation alarm;

	public GamerCustomizePoint hatGO;

	public GamerCustomizePoint faceGO;

	public GamerCustomizePoint handGO;

	[SerializeField]
	private SpriteRenderer rope;

	[SerializeField]
	private Animation animationGO;

	/// <summary>
	/// Starts as INIT, the first enum value, until the jelly's creation callback runs
	/// PrepareToJump.
	/// </summary>
	private GamerScript.JumpState jumpState;

	private Transform ropeParent;

	/// <summary>
	/// curPosition and prevPosition are only written or read through these declarations in this
	/// class.
	/// </summary>
	private ObscuredVector3 curPosition;

	private ObscuredVector3 prevPosition;

	/// <summary>
	/// Flips to true only in Jump; PrepareToJump, WaitAttempt and GameOver clear it.
	/// </summary>
	private ObscuredBool bodyEnabled = false;

	private float lastClickDownTime;

	private EMouseInteract mouseInteract;

	private float alarmTimer;

	private bool alarmDone;

	private Vector3 ropePosition = Vector3.zero;

	/// <summary>
	/// Per non-dummy point: index 0 is world position and index 1 is Euler angles, captured once
	/// when the jelly is created.
	/// </summary>
	private Dictionary<JellySprite.ReferencePoint, ObscuredVector3[]> originPosAndRotDictionary = new Dictionary<JellySprite.ReferencePoint, ObscuredVector3[]>();

	/// <summary>
	/// Per non-dummy point other than the centre: index 0 is the offset from the central point's
	/// world position and index 1 is its Euler angles.
	/// </summary>
	private Dictionary<JellySprite.ReferencePoint, ObscuredVector3[]> localPosAndRotDictionary = new Dictionary<JellySprite.ReferencePoint, ObscuredVector3[]>();

	/// <summary>
	/// Centre position at the moment of the last launch; PrepareToJump returns the body here on
	/// attempts after the first.
	/// </summary>
	private Vector3 lastAttemptPosition = Vector3.zero;

	private float collisionTime = Time.time;

	/// <summary>
	/// Rolling history of the summed body velocity, newest at index 0, shifted once per LateUpdate.
	/// </summary>
	private Vector3[] lastVelocity = new Vector3[30];

	private List<ISkillScript> skills = new List<ISkillScript>();

	/// <summary>
	/// These four maps hold a snapshot of every point's physics state taken when the game is
	/// paused, and are read back on resume.
	/// </summary>
	private Dictionary<JellySprite.ReferencePoint, Vector3> savedVelocity = new Dictionary<JellySprite.ReferencePoint, Vector3>();

	private Dictionary<JellySprite.ReferencePoint, Vector3> savedAngularVelocity = new Dictionary<JellySprite.ReferencePoint, Vector3>();

	private Dictionary<JellySprite.ReferencePoint, Vector3> savedLocalPosition = new Dictionary<JellySprite.ReferencePoint, Vector3>();

	private Dictionary<JellySprite.ReferencePoint, RigidbodyConstraints> savedConstraints = new Dictionary<JellySprite.ReferencePoint, RigidbodyConstraints>();

	private bool canPlaySound = true;

	private float KEYBOARD_GYRO_DELTA_IN_SECONDS = 35f;

	public GamerScript.JumpState State
	{
		get
		{
			return this.jumpState;
		}
	}

	/// <summary>
	/// Only the y and z parts of this vector reach GetGravity; its x is replaced by the tilt value.
	/// </summary>
	private Vector3 gravity
	{
		get;
		set;
	}

	private float tiltAngle
	{
		get;
		set;
	}

	public float TiltAngle
	{
		get
		{
			return this.tiltAngle;
		}
	}

	private float tiltGravity
	{
		get
		{
			return this.tiltAngle / ANGLE_PER_VECTOR;
		}
	}

	private float tiltAnglePercent
	{
		get;
		set;
	}

	public float TiltAnglePercent
	{
		get
		{
			return this.tiltAnglePercent;
		}
	}

	private float minAccelerometerAngleBySettings
	{
		get;
		set;
	}

	private float maxAccelerometerAngleBySettings
	{
		get;
		set;
	}

	public string AccelerometerAngleString
	{
		get
		{
			return string.Format("{0}*", this.TiltAngle.ToString("n1"));
		}
	}

	/// <summary>
	/// The getter falls back to the origin when there is no jelly or centre. The setter moves only
	/// the central point's transform, while SetPosition shifts every point.
	/// </summary>
	public Vector3 Position
	{
		get
		{
			if (this.jelly != null && this.jelly.CentralPoint != null)
			{
				return this.jelly.CentralPoint.GameObject.transform.position;
			}
			return Vector3.zero;
		}
		set
		{
			if (this.jelly != null)
			{
				this.jelly.CentralPoint.GameObject.transform.position = value;
			}
		}
	}

	public Quaternion Rotation
	{
		get
		{
			if (this.jelly != null && this.jelly.CentralPoint != null)
			{
				return this.jelly.CentralPoint.GameObject.transform.rotation;
			}
			return Quaternion.identity;
		}
	}

	/// <summary>
	/// Adds up the velocities of all non-dummy 2D bodies rather than averaging them, and reports
	/// zero while the central body is kinematic, which covers the whole PREPARE state.
	/// </summary>
	public Vector2 Velocity2D
	{
		get
		{
			if (this.jelly != null && this.jelly.CentralPoint != null && this.jelly.CentralPoint.GameObject != null && !this.jelly.m_CentralBodyKinematic)
			{
				Vector2 velocity = Vector2.zero;
				foreach (JellySprite.ReferencePoint point in this.jelly.ReferencePoints)
				{
					if (!point.IsDummy)
					{
						if (point.Body2D)
						{
							velocity += point.Body2D.velocity;
						}
					}
				}
				return velocity;
			}
			return Vector2.zero;
		}
	}

	/// <summary>
	/// Same sum as Velocity2D over the 3D bodies, so Speed grows with the number of points as well
	/// as with their motion.
	/// </summary>
	public Vector3 Velocity3D
	{
		get
		{
			if (this.jelly != null && this.jelly.CentralPoint != null && this.jelly.CentralPoint.GameObject != null && !this.jelly.m_CentralBodyKinematic)
			{
				Vector3 velocity = Vector3.zero;
				foreach (JellySprite.ReferencePoint point in this.jelly.ReferencePoints)
				{
					if (!point.IsDummy)
					{
						if (point.Body3D)
						{
							velocity += point.Body3D.velocity;
						}
					}
				}
				return velocity;
			}
			return Vector3.zero;
		}
	}

	public float Speed
	{
		get
		{
			return this.Velocity3D.magnitude;
		}
	}

	public string BodyTag
	{
		get
		{
			return (this.bodyGO == null) ? "Blob" : this.bodyGO.tag;
		}
	}

	public bool BodyEnabled
	{
		get
		{
			return this.bodyEnabled;
		}
	}

	/// <summary>
	/// Example: a tilt of 18 degrees gives tiltGravity 0.2, so x becomes 0.2 times
	/// StageAccelerometerCoeff and y and z come from the stored gravity.
	/// </summary>
	public Vector3 GetGravity()
	{
		return new Vector3(this.tiltGravity * GameDictionaries.GlobalSettings.StageAccelerometerCoeff, this.gravity.y, this.gravity.z);
	}

	/// <summary>
	/// Init has to run first, because it looks up the jelly and customize points that
	/// UpdateCustomize and SubscribeToEvents use.
	/// </summary>
	private void Awake()
	{
		this.Init();
		this.UpdateCustomize();
		this.SubscribeToEvents();
	}

	private void FixedUpdate()
	{
		this.UpdateAnimation();
	}

	private void Update()
	{
		this.UpdateAccelerometer();
	}

	/// <summary>
	/// Runs after physics each frame, so the parts copy the body's settled pose and the velocity
	/// history records this frame's motion before UpdateMass reads it.
	/// </summary>
	private void LateUpdate()
	{
		this.UpdateParts();
		this.UpdateLastVelocity();
		this.UpdateMass();
		this.UpdateAlarm();
	}

	private void OnDestroy()
	{
		this.UnsubscribeToEvents();
	}

	/// <summary>
	/// Removing the handlers first means calling this again never attaches them twice; removing a
	/// delegate that was not attached does nothing.
	/// </summary>
	private void SubscribeToEvents()
	{
		this.UnsubscribeToEvents();
		this.jelly.OnJellyPreCreated += this.OnJellyPreCreated;
		this.jelly.OnJellyCreated += this.OnJellyCreated;
		GlobalSettingsController.OnGlobalEnabledChanged += this.OnGlobalEnabledChanged;
		StageGUIController.OnMouseDown += this.OnMouseDown;
		StageGUIController.OnMouseUp += this.OnMouseUp;
		StageGUIController.OnMousePress += this.OnMousePress;
		StageGUIController.OnInteractAlarmStart += this.StartAlarm;
		StageGUIController.OnInteractAlarmStop += this.StopAlarm;
	}

	private void UnsubscribeToEvents()
	{
		this.jelly.OnJellyPreCreated -= this.OnJellyPreCreated;
		this.jelly.OnJellyCreated -= this.OnJellyCreated;
		GlobalSettingsController.OnGlobalEnabledChanged -= this.OnGlobalEnabledChanged;
		StageGUIController.OnMouseDown -= this.OnMouseDown;
		StageGUIController.OnMouseUp -= this.OnMouseUp;
		StageGUIController.OnMousePress -= this.OnMousePress;
		StageGUIController.OnInteractAlarmStart -= this.StartAlarm;
		StageGUIController.OnInteractAlarmStop -= this.StopAlarm;
	}

	private void OnJellyPreCreated()
	{
		this.PrepareJelly();
	}

	/// <summary>
	/// The save steps have to come before PrepareToJump, which reads the saved rope parent and
	/// origin poses back.
	/// </summary>
	private void OnJellyCreated()
	{
		this.SaveRopePosition();
		this.SaveOriginPositions();
		this.SaveLocalPositions();
		this.PrepareToJump();
	}

	/// <summary>
	/// Runs before the jelly builds its points, so the sprite scale set here shapes the body, and
	/// the parts are scaled to match.
	/// </summary>
	private void PrepareJelly()
	{
		float gamerSize = StageController.StageParameters.GamerSize;
		this.jelly.m_SpriteScale = new Vector2(gamerSize, gamerSize);
		this.partsGO.transform.localScale = new Vector3(gamerSize, gamerSize);
		this.StopAlarm();
	}

	/// <summary>
	/// Copies the body's local transform onto the parts object so the hat, face and hand follow the
	/// soft body.
	/// </summary>
	private void UpdateParts()
	{
		if (this.partsGO != null && this.bodyGO != null)
		{
			this.partsGO.transform.localPosition = this.bodyGO.transform.localPosition;
			this.partsGO.transform.localRotation = this.bodyGO.transform.localRotation;
		}
	}

	/// <summary>
	/// Leaves the central body kinematic, so the body cannot move under physics and the velocity
	/// properties read zero until Jump clears the flag.
	/// </summary>
	private void Init()
	{
		if (this.jelly == null)
		{
			this.jelly = this.FindChildComponent<JellySprite>("body_GO");
		}
		GamerController.gamer.SetScript(this);
		this.jelly.m_CentralBodyKinematic = true;
		this.gravity = GameDictionaries.GlobalSettings.DefaultGravity;
		// Builds a symmetric tilt range from the single settings value; for example, a setting of
		// 30 gives minus 30 to 30 degrees.
		this.minAccelerometerAngleBySettings = -GameDictionaries.GlobalSettings.StageAccelerometerMaxAngle;
		this.maxAccelerometerAngleBySettings = GameDictionaries.GlobalSettings.StageAccelerometerMaxAngle;
		if (this.bodyGO == null)
		{
			this.bodyGO = base.transform.FindChild("body_GO").gameObject;
		}
		if (this.partsGO == null)
		{
			this.partsGO = base.transform.FindChild("parts_GO").gameObject;
		}
		if (this.mouthGO == null)
		{
			this.mouthGO = base.transform.FindChild("mouth_GO").gameObject;
		}
		if (this.hatGO == null)
		{
			this.hatGO = this.FindChildComponent<GamerCustomizePoint>("hat_GO");
		}
		if (this.faceGO == null)
		{
			this.faceGO = this.FindChildComponent<GamerCustomizePoint>("face_GO");
		}
		if (this.handGO == null)
		{
			this.handGO = this.FindChildComponent<GamerCustomizePoint>("hand_GO");
		}
	}

	/// <summary>
	/// Applies the currently selected items to the three customize points; a missing point is
	/// logged and skipped, so the other two are still updated.
	/// </summary>
	public void UpdateCustomize()
	{
		if (this.hatGO != null)
		{
			this.hatGO.UpdateCustomize(GamerController.gamer.GamerCustomize.GetCurrentItemIdByType(ECustomizeType.HEAD));
		}
		else
		{
			Debug.LogError(string.Format("GamerScript.UpdateCustomize hatGO == null, type = {0}", ECustomizeType.HEAD));
		}
		if (this.faceGO != null)
		{
			this.faceGO.UpdateCustomize(GamerController.gamer.GamerCustomize.GetCurrentItemIdByType(ECustomizeType.NOSE));
		}
		else
		{
			Debug.LogError(string.Format("GamerScript.UpdateCustomize faceGO == null, type = {0}", ECustomizeType.NOSE));
		}
		if (this.handGO != null)
		{
			this.handGO.UpdateCustomize(GamerController.gamer.GamerCustomize.GetCurrentItemIdByType(ECustomizeType.EYE));
		}
		else
		{
			Debug.LogError(string.Format("GamerScript.UpdateCustomize handGO == null, type = {0}", ECustomizeType.EYE));
		}
	}

	/// <summary>
	/// Adds the skill as a component on this same GameObject and tracks it; only tracked skills
	/// count for GetSkill, IsSkillEnabled and RemoveSkills.
	/// </summary>
	public T AddSkill<T>() where T : MonoBehaviour, ISkillScript
	{
		T skill = base.gameObject.AddComponent<T>();
		if (skill != null)
		{
			this.skills.Add(skill);
			return skill;
		}
		return null;
	}

	public ISkillScript GetSkill(ESkillType skillType)
	{
		return this.skills.Find((ISkillScript x) => x.skillEntity.SkillType == skillType);
	}

	/// <summary>
	/// RemoveScript is called even when the skill was not in the list.
	/// </summary>
	public void RemoveSkill(ISkillScript skillScript)
	{
		if (this.skills.Contains(skillScript))
		{
			this.skills.Remove(skillScript);
		}
		skillScript.RemoveScript();
	}

	/// <summary>
	/// Walks backwards so removal does not shift the items still to be visited; the bounds check
	/// covers a removal that shrinks the list by more than one.
	/// </summary>
	private void RemoveSkills()
	{
		for (int i = this.skills.Count - 1; i >= 0; i--)
		{
			if (i < this.skills.Count)
			{
				this.RemoveSkill(this.skills[i]);
			}
		}
	}

	/// <summary>
	/// Iterates over a separate list built by FindAll, so removing entries from skills does not
	/// disturb this loop. A null skill or one without an entity removes nothing.
	/// </summary>
	public void RemoveSkillExcept(ISkillScript except)
	{
		if (except == null || except.skillEntity == null)
		{
			return;
		}
		ESkillType skillType = except.skillEntity.SkillType;
		List<ISkillScript> sameTypeSkills = this.GetSkills(skillType);
		for (int i = 0; i < sameTypeSkills.Count; i++)
		{
			ISkillScript skillScript = sameTypeSkills[i];
			if (skillScript != except)
			{
				this.RemoveSkill(skillScript);
			}
		}
	}

	/// <summary>
	/// Any active skill blocks camera scrolling on mouse down and while pressing.
	/// </summary>
	private bool IsSkillEnabled
	{
		get
		{
			return this.skills.Count > 0;
		}
	}

	public bool ContainsSkill(ESkillType skillType)
	{
		foreach (ISkillScript skill in this.skills)
		{
			Debug.LogError("scriptType = " + skill.skillEntity.SkillType);
		}
		return this.skills.Find((ISkillScript x) => x.skillEntity.SkillType == skillType) != null;
	}

	private List<ISkillScript> GetSkills(ESkillType skillType)
	{
		return this.skills.FindAll((ISkillScript x) => x.skillEntity.SkillType == skillType);
	}

	public void WakeUp()
	{
		if (this.jelly != null)
		{
			this.jelly.WakeUp();
		}
	}

	/// <summary>
	/// Example: after SetCollision at 5.00 s, a check at 5.05 s returns false and one at 5.11 s
	/// returns true.
	/// </summary>
	public bool CanCollision()
	{
		return Time.time - this.collisionTime > collisionDelay;
	}

	public void SetCollision()
	{
		this.collisionTime = Time.time;
	}

	public bool EnsureState(GamerScript.JumpState state)
	{
		return this.jumpState == state;
	}

	/// <summary>
	/// Setting PREPARE first lets PrepareToJump pass its GAMEOVER guard, so this is the way out of
	/// the game-over state.
	/// </summary>
	public void RetryStage()
	{
		this.jumpState = GamerScript.JumpState.PREPARE;
		this.PrepareToJump();
	}

	/// <summary>
	/// Skills are removed and the body is marked disabled, but its physics state is left as it is.
	/// </summary>
	public void WaitAttempt()
	{
		GamerScript.JumpState previousState = this.jumpState;
		this.jumpState = GamerScript.JumpState.WAIT_ATTEMPT;
		this.RemoveSkills();
		this.SetEnabled(false);
		Debug.Log(string.Format("Changing jump state from {0} to {1}", previousState, this.jumpState));
	}

	/// <summary>
	/// Runs once per game over: it parks the body at the start mark, frozen and kinematic, with its
	/// saved origin points moved 100 units up, and drops all skills.
	/// </summary>
	public void GameOver()
	{
		if (this.jumpState != GamerScript.JumpState.GAMEOVER)
		{
			GamerScript.JumpState previousState = this.jumpState;
			this.jumpState = GamerScript.JumpState.GAMEOVER;
			this.SetFreeze(true);
			this.SetPosition(Stage2DController.StartMark);
			this.SetKinematic(true);
			this.SetEnabled(false);
			this.jelly.m_LockRotation = true;
			this.jelly.UpdateJoints();
			this.jelly.UpdateTextureCoords();
			this.LoadOriginPositionWithOffset(Vector3.up * 100f);
			this.ResetVelocity();
			this.ResetRotation();
			this.ResetGravity();
			this.RemoveSkills();
			Debug.Log(string.Format("Changing jump state from {0} to {1}", previousState, this.jumpState));
		}
	}

	/// <summary>
	/// Does nothing after GAMEOVER. The order matters: the origin shape is restored first, then the
	/// whole body is frozen and translated as one piece to the start mark on the first attempt or
	/// to the last launch point otherwise.
	/// </summary>
	public void PrepareToJump()
	{
		if (this.jumpState != GamerScript.JumpState.GAMEOVER)
		{
			GamerScript.JumpState previousState = this.jumpState;
			this.jumpState = GamerScript.JumpState.PREPARE;
			this.LoadRopePosition();
			this.LoadOriginPosition();
			this.SetFreeze(true);
			this.SetPosition((!(bool)GamerController.gamer.GamerParameters.IsFirstAttempt) ? this.lastAttemptPosition : Stage2DController.StartMark);
			this.SetKinematic(true);
			this.SetEnabled(false);
			this.SetVisibility(true);
			this.SetCollidersEnabled(true);
			this.jelly.m_LockRotation = true;
			this.jelly.UpdateJoints();
			this.jelly.UpdateTextureCoords();
			this.ResetVelocity();
			this.ResetGravity();
			this.ResetAnimation();
			this.ResetAlarm();
			this.RemoveSkills();
			this.PlayIdleAnimation();
			StageScoreWindowV2.SetTopPanelVisible(false);
			Debug.Log(string.Format("Changing jump state from {0} to {1}", previousState, this.jumpState));
		}
	}

	public EMouseInteract MouseInteract
	{
		get
		{
			return this.mouseInteract;
		}
	}

	/// <summary>
	/// Picks one gesture for the whole press. MOVE is chosen when the pointer is on the body and a
	/// jump is allowed. SCROLL is chosen when no skill is active. NONE is chosen when the pointer
	/// is off screen or input is blocked.
	/// </summary>
	private void OnMouseDown()
	{
		this.lastClickDownTime = Time.time;
		if (!this.CanInteract() || !StageGUIController.CanInteract())
		{
			this.mouseInteract = EMouseInteract.NONE;
			return;
		}
		if (this.CanGamerMove() && GamerController.ReadyToJump)
		{
			this.mouseInteract = EMouseInteract.MOVE;
			this.ResetAlarm();
			return;
		}
		if (!this.IsSkillEnabled)
		{
			StageGUIController.UpdateLastScrollPos(Input.mousePosition);
			CameraController.SetControlByHand(true);
			this.mouseInteract = EMouseInteract.SCROLL;
		}
	}

	/// <summary>
	/// A MOVE press launches the body on release if a jump is still allowed; a SCROLL press hands
	/// the camera back. Either way the gesture ends with NONE.
	/// </summary>
	private void OnMouseUp()
	{
		switch (this.mouseInteract)
		{
		case EMouseInteract.MOVE:
			if (GamerController.ReadyToJump && StageGUIController.CanInteract())
			{
				this.Jump();
			}
			break;
		case EMouseInteract.SCROLL:
			CameraController.SetControlByHand(false);
			break;
		}
		this.mouseInteract = EMouseInteract.NONE;
	}

	/// <summary>
	/// Runs every frame while the pointer is held, and reads the mode from the gamer's registered
	/// script rather than from this instance.
	/// </summary>
	private void OnMousePress()
	{
		switch (GamerController.gamer.GamerScript.MouseInteract)
		{
		case EMouseInteract.MOVE:
			if (GamerController.ReadyToJump)
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				// Takes the point one unit along the ray, lets the GUI controller map it to a jump
				// position, and eases toward it at speed 15. An invalid target keeps the body
				// where it is.
				Vector3 point = ray.GetPoint(1f);
				Vector3 position = GamerController.gamer.GamerScript.Position;
				Vector3 jumpPosition = StageGUIController.GetJumpPosition(point);
				if (StageGUIController.ValidPosition(position, jumpPosition) && StageGUIController.CanMove())
				{
					GamerController.gamer.GamerScript.MoveToPosition(jumpPosition, 15f);
				}
				else
				{
					GamerController.gamer.GamerScript.SetPosition(position);
				}
			}
			break;
		case EMouseInteract.SCROLL:
			if (CameraController.IsMovable && !GamerController.gamer.GamerScript.IsSkillEnabled)
			{
				// Example: the pointer moving from y 300 to y 340 gives 40, so the camera receives
				// minus 40, and the stored position moves on to 340 for the next frame.
				float scrollDelta = Input.mousePosition.y - StageGUIController.LastScrollPos.y;
				CameraController.SetDeltaByHand(-scrollDelta);
				StageGUIController.UpdateLastScrollPos(Input.mousePosition);
			}
			break;
		}
	}

	/// <summary>
	/// True only when the ray under the pointer hits a collider whose root is this object or the
	/// root of the jelly's central point.
	/// </summary>
	public bool CanGamerMove()
	{
		Ray ray = CameraController.MainCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit raycastHit;
		return Physics.Raycast(ray, out raycastHit) && (raycastHit.collider.transform.root == base.transform || raycastHit.collider.transform.root == this.jelly.CentralPoint.GameObject.transform.root);
	}

	/// <summary>
	/// The pointer must lie inside the screen, the global sequence must be in STAGE, and the score
	/// window may be shown only when it is the single open window.
	/// </summary>
	private bool CanInteract()
	{
		return Input.mousePosition.y <= Screen.height && Input.mousePosition.y >= 0f && Input.mousePosition.x <= Screen.width && Input.mousePosition.x >= 0f && GlobalSequenceController.currentState.id == GlobalSequence.GlobalStateIds.STAGE && (!BaseWindowV4.ShowedWindowsType.Contains(typeof(StageScoreWindowV2)) || BaseWindowV4.ShowedWindowsType.Count <= 1);
	}

	/// <summary>
	/// Launches only from PREPARE. Kinematic is cleared before ResetVelocity, whose guard skips
	/// kinematic bodies, and the position is recorded for the next attempt.
	/// </summary>
	private void Jump()
	{
		if (this.jumpState == GamerScript.JumpState.PREPARE)
		{
			GamerScript.JumpState previousState = this.jumpState;
			this.jumpState = GamerScript.JumpState.JUMP;
			this.BreakRope();
			this.SetFreeze(false);
			this.SetKinematic(false);
			this.SetEnabled(true);
			this.jelly.m_LockRotation = false;
			this.jelly.UpdateJoints();
			this.jelly.UpdateRotationLock();
			this.jelly.UpdateTextureCoords();
			this.ResetVelocity();
			this.lastAttemptPosition = this.Position;
			GamerController.gamer.GamerStatistic.IncrementJumpCount();
			AchievementController.Check(EAchievementType.STAGE_JUMPS);
			StageScoreWindowV2.SetTopPanelVisible(true);
			Debug.Log(string.Format("Changing jump state from {0} to {1}", previousState, this.jumpState));
		}
	}

	private void SetEnabled(bool value)
	{
		this.bodyEnabled = value;
	}

	public void SetVisibility(bool value)
	{
		Utils.SetSpriteRenderVisibilityRecursively(base.gameObject, value, false);
	}

	public void SetCollidersEnabled(bool value)
	{
		Utils.SetCollidersEnabledRecursively(this.jelly.ReferencePointParent, value, false);
	}

	private void SetKinematic(bool value)
	{
		if (this.jelly != null)
		{
			this.jelly.m_CentralBodyKinematic = value;
			this.jelly.UpdateRotationLock();
		}
	}

	/// <summary>
	/// True freezes every axis of every 3D body; false locks only z position, leaving the body free
	/// to move in the XY plane and to rotate.
	/// </summary>
	public void SetFreeze(bool value)
	{
		if (this.jelly != null && this.jelly.ReferencePoints != null)
		{
			RigidbodyConstraints constraints = (!value) ? RigidbodyConstraints.FreezePositionZ : RigidbodyConstraints.FreezeAll;
			foreach (JellySprite.ReferencePoint point in this.jelly.ReferencePoints)
			{
				if (!point.IsDummy && point.Body3D)
				{
					point.Body3D.constraints = constraints;
				}
			}
		}
	}

	/// <summary>
	/// Moves a fraction of the remaining distance each frame. Example: 0.016 s times 15 gives 0.24,
	/// so 24 percent of the gap is closed; Lerp clamps factors above 1.
	/// </summary>
	private void MoveToPosition(Vector3 destination, float speed = 50f)
	{
		bool resetVelocity = !this.jelly.m_CentralBodyKinematic;
		// Velocities are zeroed only when the body is not kinematic, so dragging a live body does
		// not carry momentum.
		Vector3 position = Vector3.Lerp(this.jelly.CentralPoint.GameObject.transform.position, destination, Time.deltaTime * speed);
		this.MoveJellySpriteToPosition(this.jelly, position, resetVelocity);
	}

	public void SetPosition(Vector3 position)
	{
		this.MoveJellySpriteToPosition(this.jelly, position, false);
	}

	/// <summary>
	/// The offset is taken from the centre once, before any point moves, and added to every
	/// non-dummy point, so the shape is kept and only translated.
	/// </summary>
	private void MoveJellySpriteToPosition(JellySprite jellySprite, Vector3 position, bool resetVelocity)
	{
		if (jellySprite.CentralPoint != null && jellySprite.CentralPoint.GameObject != null)
		{
			Vector3 offset = position - jellySprite.CentralPoint.GameObject.transform.position;
			foreach (JellySprite.ReferencePoint point in jellySprite.ReferencePoints)
			{
				if (!point.IsDummy)
				{
					point.GameObject.transform.position = point.GameObject.transform.position + offset;
					if (resetVelocity)
					{
						if (point.Body2D)
						{
							point.Body2D.angularVelocity = 0f;
							point.Body2D.velocity = Vector2.zero;
						}
						else if (point.Body3D)
						{
							point.Body3D.angularVelocity = Vector3.zero;
							point.Body3D.velocity = Vector3.zero;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Example: 5 yummies with 10 needed for three stars gives 0.5, and 15 yummies is capped at 1,
	/// so the jump mass ranges from 2.15 to 3.15.
	/// </summary>
	private float GetFatCoeff()
	{
		float yummies = (int)GamerController.gamer.GamerParameters.YummiesInLastAttempt;
		float yummiesForThreeStars = StageController.StageParameters.Goals.GetYummiesForStar(3);
		return Mathf.Min(yummies, yummiesForThreeStars) / yummiesForThreeStars;
	}

	public void SetScale(Vector3 scale)
	{
		base.transform.localScale = scale;
	}

	public void AddForce(Vector3 force)
	{
		if (this.jelly != null)
		{
			this.jelly.AddForce(force);
		}
	}

	/// <summary>
	/// Has to run before LoadRopePosition, which reattaches the rope to the parent captured here.
	/// </summary>
	private void SaveRopePosition()
	{
		this.rope.gameObject.SetActive(true);
		this.ropePosition = this.rope.transform.localPosition;
		this.ropeParent = this.rope.transform.parent;
	}

	private void LoadRopePosition()
	{
		this.rope.gameObject.SetActive(true);
		this.rope.transform.parent = this.ropeParent;
		this.rope.transform.localPosition = this.ropePosition;
		this.rope.transform.localEulerAngles = Vector3.zero;
		this.rope.transform.localScale = Vector3.one;
	}

	private void BreakRope()
	{
		base.StartCoroutine(this.BreakRopeCoroutine());
	}

	/// <summary>
	/// Detaches the rope and eases it 2 units up over about one second with a sine curve, then
	/// hides it. Example: at 0.5 s, sin(0.785) is about 0.71, so it is 71 percent of the way.
	/// </summary>
	private IEnumerator BreakRopeCoroutine()
	{
		this.rope.transform.parent = null;
		float startTime = Time.time;
		float curDuration = 0f;
		Vector3 startPos = this.rope.transform.position;
		Vector3 destPos = startPos + 2f * Vector3.up;
		while (curDuration < 1f)
		{
			curDuration = Time.time - startTime;
			float value = Mathf.Sin(1.57079637f * curDuration / 1f);
			this.rope.transform.position = Vector3.Lerp(startPos, destPos, value);
			yield return null;
		}
		this.rope.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only non-dummy points are stored, and the snapshot is rebuilt from scratch on every jelly
	/// creation.
	/// </summary>
	private void SaveOriginPositions()
	{
		this.originPosAndRotDictionary.Clear();
		if (this.jelly != null && this.jelly.ReferencePoints != null)
		{
			foreach (JellySprite.ReferencePoint point in this.jelly.ReferencePoints)
			{
				if (!point.IsDummy)
				{
					ObscuredVector3[] posAndRot = new ObscuredVector3[]
					{
						point.GameObject.transform.position,
						point.GameObject.transform.eulerAngles
					};
					this.originPosAndRotDictionary.Add(point, posAndRot);
				}
			}
		}
	}

	private void LoadOriginPosition()
	{
		foreach (JellySprite.ReferencePoint point in this.originPosAndRotDictionary.Keys)
		{
			if (point != null)
			{
				point.GameObject.transform.position = this.originPosAndRotDictionary[point][0];
				point.GameObject.transform.eulerAngles = this.originPosAndRotDictionary[point][1];
			}
		}
	}

	/// <summary>
	/// Used by GameOver to place every saved point 100 units above its origin position.
	/// </summary>
	private void LoadOriginPositionWithOffset(Vector3 offset)
	{
		foreach (JellySprite.ReferencePoint point in this.originPosAndRotDictionary.Keys)
		{
			if (point != null)
			{
				point.GameObject.transform.position = this.originPosAndRotDictionary[point][0] + offset;
				point.GameObject.transform.eulerAngles = this.originPosAndRotDictionary[point][1] + offset;
			}
		}
	}

	private void SaveLocalPositions()
	{
		this.localPosAndRotDictionary.Clear();
		if (this.jelly != null && this.jelly.ReferencePoints != null)
		{
			foreach (JellySprite.ReferencePoint point in this.jelly.ReferencePoints)
			{
				if (!point.IsDummy)
				{
					if (point != this.jelly.CentralPoint)
					{
						ObscuredVector3[] posAndRot = new ObscuredVector3[]
						{
							point.GameObject.transform.position - this.jelly.CentralPoint.GameObject.transform.position,
							point.GameObject.transform.eulerAngles
						};
						this.localPosAndRotDictionary.Add(point, posAndRot);
					}
				}
			}
		}
	}

	/// <summary>
	/// The centre's z angle is read before the points move. Points are then set to their unrotated
	/// saved offsets, and RotateAround turns them back to that same angle.
	/// </summary>
	public void LoadLocalPosition()
	{
		float z = this.jelly.CentralPoint.GameObject.transform.eulerAngles.z;
		foreach (KeyValuePair<JellySprite.ReferencePoint, ObscuredVector3[]> entry in this.localPosAndRotDictionary)
		{
			JellySprite.ReferencePoint point = entry.Key;
			ObscuredVector3[] posAndRot = entry.Value;
			if (point != null && point != this.jelly.CentralPoint)
			{
				point.GameObject.transform.position = this.jelly.CentralPoint.GameObject.transform.position + posAndRot[0];
			}
		}
		this.RotateAround(z);
	}

	/// <summary>
	/// Zeroes the centre's rotation, swings each non-dummy point about the centre on the z axis by
	/// the angle, then sets the centre's own angle to it, so repeated calls do not stack rotation
	/// on the centre.
	/// </summary>
	public void RotateAround(float angle)
	{
		if (this.jelly.CentralPoint != null && this.jelly.CentralPoint.GameObject != null)
		{
			this.jelly.CentralPoint.GameObject.transform.eulerAngles = Vector3.zero;
			foreach (JellySprite.ReferencePoint point in this.jelly.ReferencePoints)
			{
				if (!point.IsDummy)
				{
					point.GameObject.transform.RotateAround(this.jelly.CentralPoint.GameObject.transform.position, Vector3.forward, angle);
				}
			}
			this.jelly.CentralPoint.GameObject.transform.eulerAngles = new Vector3(0f, 0f, angle);
		}
	}

	/// <summary>
	/// Does nothing while the central body is kinematic; a point with a 2D body never has its 3D
	/// body reset.
	/// </summary>
	public void ResetVelocity()
	{
		if (this.jelly.CentralPoint != null && this.jelly.CentralPoint.GameObject != null && !this.jelly.m_CentralBodyKinematic)
		{
			foreach (JellySprite.ReferencePoint point in this.jelly.ReferencePoints)
			{
				if (!point.IsDummy)
				{
					if (point.Body2D)
					{
						point.Body2D.angularVelocity = 0f;
						point.Body2D.velocity = Vector2.zero;
					}
					else if (point.Body3D)
					{
						point.Body3D.angularVelocity = Vector3.zero;
						point.Body3D.velocity = Vector3.zero;
					}
				}
			}
		}
	}

	/// <summary>
	/// Replaces the 3D bodies' constraints with a z position lock only, which lifts the full
	/// freeze; points with a 2D body are left alone.
	/// </summary>
	public void ResetRotation()
	{
		if (this.jelly.CentralPoint != null && this.jelly.CentralPoint.GameObject != null)
		{
			foreach (JellySprite.ReferencePoint point in this.jelly.ReferencePoints)
			{
				if (!point.IsDummy)
				{
					if (point.Body2D)
					{
						continue;
					}
					if (point.Body3D)
					{
						point.Body3D.constraints = RigidbodyConstraints.FreezePositionZ;
					}
				}
			}
		}
	}

	/// <summary>
	/// With 30 slots, index 29 drops the oldest sample, each entry shifts up by one, and index 0
	/// takes the current Velocity3D.
	/// </summary>
	private void UpdateLastVelocity()
	{
		int length = this.lastVelocity.GetLength(0);
		for (int i = length - 1; i > 0; i--)
		{
			this.lastVelocity[i] = this.lastVelocity[i - 1];
		}
		if (length > 0)
		{
			this.lastVelocity[0] = this.Velocity3D;
		}
	}

	/// <summary>
	/// Applies only while jumping. Example: a summed speed of 0.4 sets mass 10, while a speed of 3
	/// with a fat coefficient of 0.5 sets 2.65.
	/// </summary>
	private void UpdateMass()
	{
		if (this.jumpState == GamerScript.JumpState.JUMP && this.lastVelocity.Length > 0)
		{
			if (this.lastVelocity[0].magnitude < 1f)
			{
				this.jelly.m_Mass = CRITICAL_MASS;
			}
			else
			{
				this.jelly.m_Mass = NORMAL_MASS + this.GetFatCoeff();
			}
		}
	}

	/// <summary>
	/// Example: 9.8 gives (0, -9.8, 0). The x part is replaced later by the tilt in GetGravity.
	/// </summary>
	public void SetGravity(float value)
	{
		this.gravity = new Vector3(0f, -1f * value, 0f);
	}

	public void ResetGravity()
	{
		this.gravity = GameDictionaries.GlobalSettings.DefaultGravity;
	}

	/// <summary>
	/// On pause, every point's constraints, velocities and local position are recorded and the body
	/// is fully frozen. On resume the same values are written back, and velocities are skipped for
	/// kinematic bodies.
	/// </summary>
	public void OnGlobalEnabledChanged(bool newValue)
	{
		if (this.jelly != null && this.jelly.ReferencePoints != null)
		{
			if (newValue)
			{
				foreach (JellySprite.ReferencePoint point in this.jelly.ReferencePoints)
				{
					// The freeze from before the pause comes back: a body frozen then stays so.
					if (this.savedConstraints.ContainsKey(point))
					{
						point.Body3D.constraints = this.savedConstraints[point];
					}
					if (this.savedVelocity.ContainsKey(point) && !point.Body3D.isKinematic)
					{
						point.Body3D.velocity = this.savedVelocity[point];
					}
					if (this.savedAngularVelocity.ContainsKey(point) && !point.Body3D.isKinematic)
					{
						point.Body3D.angularVelocity = this.savedAngularVelocity[point];
					}
					if (this.savedLocalPosition.ContainsKey(point))
					{
						point.GameObject.transform.localPosition = this.savedLocalPosition[point];
					}
				}
			}
			else
			{
				// The snapshot is rebuilt on each pause, so a resume restores only the most recent
				// one.
				this.savedVelocity.Clear();
				this.savedAngularVelocity.Clear();
				this.savedLocalPosition.Clear();
				this.savedConstraints.Clear();
				foreach (JellySprite.ReferencePoint point in this.jelly.ReferencePoints)
				{
					// A dummy point without a body keeps only its position.
					if (point.Body3D)
					{
						this.savedConstraints.Add(point, point.Body3D.constraints);
						this.savedVelocity.Add(point, point.Body3D.velocity);
						this.savedAngularVelocity.Add(point, point.Body3D.angularVelocity);
					}
					this.savedLocalPosition.Add(point, point.GameObject.transform.localPosition);
				}
				this.SetFreeze(true);
			}
		}
	}

	/// <summary>
	/// Only one hit sound plays at a time; the callback handed to PlaySoundSingle reopens the gate.
	/// </summary>
	public void PlayCollisionSound()
	{
		if (this.canPlaySound)
		{
			this.canPlaySound = false;
			SoundController.PlaySoundSingle(this.GetGamerHitSound(), delegate
			{
				this.canPlaySound = true;
			}, null);
		}
	}

	private string GetGamerHitSound()
	{
		List<string> hitSounds = new List<string>
		{
			"gamer_hit",
			"gamer_hit02",
			"gamer_hit03",
			"gamer_hit04",
			"gamer_hit05",
			"gamer_hit06",
			"gamer_hit07"
		};
		// The integer Range excludes its upper bound, so the index is always 0 to 6 and a listed
		// name is returned.
		int index = UnityEngine.Random.Range(0, hitSounds.Count);
		return (hitSounds.Count <= index) ? string.Empty : hitSounds[index];
	}

	/// <summary>
	/// Example: an x reading of 0.2 gives 18 degrees. With a 30 degree limit this stays 18, and
	/// InverseLerp from minus 30 to 30 gives a percentage of 0.8. Readings longer than 1 are first
	/// normalized.
	/// </summary>
	private void UpdateAccelerometer()
	{
		Vector3 acceleration = Input.acceleration;
		if (acceleration.sqrMagnitude > 1f)
		{
			acceleration.Normalize();
		}
		this.tiltAngle = Mathf.Clamp(acceleration.x * ANGLE_PER_VECTOR, -1f * this.maxAccelerometerAngleBySettings, this.maxAccelerometerAngleBySettings);
		this.tiltAnglePercent = Mathf.InverseLerp(this.minAccelerometerAngleBySettings, this.maxAccelerometerAngleBySettings, this.tiltAngle);
	}

	/// <summary>
	/// Runs every physics step, so once a hit clip ends, idle resumes.
	/// </summary>
	private void UpdateAnimation()
	{
		if (!this.animationGO.isPlaying)
		{
			this.PlayIdleAnimation();
		}
	}

	public void PlayHitAnimation()
	{
		if (this.animationGO != null && this.animationGO.GetClip(HIT_ANIM) != null)
		{
			if (this.animationGO.isPlaying)
			{
				this.animationGO.Stop();
			}
			this.animationGO.Play(HIT_ANIM);
		}
	}

	private void PlayIdleAnimation()
	{
		if (this.animationGO != null && this.animationGO.GetClip(IDLE_ANIM) != null)
		{
			if (this.animationGO.isPlaying)
			{
				this.animationGO.Stop();
			}
			this.animationGO.Play(IDLE_ANIM);
		}
	}

	/// <summary>
	/// Rewinds both clips to the start and stops playback; the next FixedUpdate then starts idle
	/// again.
	/// </summary>
	private void ResetAnimation()
	{
		if (this.animationGO != null)
		{
			if (this.animationGO.GetClip(IDLE_ANIM) != null)
			{
				this.animationGO[IDLE_ANIM].time = 0f;
			}
			if (this.animationGO.GetClip(HIT_ANIM) != null)
			{
				this.animationGO[HIT_ANIM].time = 0f;
			}
			this.animationGO.Stop();
		}
	}

	/// <summary>
	/// Returns true for this object's own transform or for the transform of any point's 3D body,
	/// and false for null.
	/// </summary>
	public bool IsPartOf(Transform part)
	{
		if (part == null)
		{
			return false;
		}
		if (part.Equals(base.transform))
		{
			return true;
		}
		// Parts are matched by the transform of each point's 3D body; a dummy point has none.
		return this.jelly.ReferencePoints != null && this.jelly.ReferencePoints.Exists((JellySprite.ReferencePoint x) => x.Body3D && x.Body3D.transform.Equals(part));
	}

	public bool CanShowOuterspace()
	{
		return this.jumpState == GamerScript.JumpState.PREPARE || this.jumpState == GamerScript.JumpState.JUMP;
	}

	/// <summary>
	/// Counts time only in PREPARE while not dragging and while input is allowed. Example: with a 5
	/// second alarm time at 60 frames per second, the alarm starts after about 300 frames.
	/// alarmDone keeps it from restarting until ResetAlarm.
	/// </summary>
	private void UpdateAlarm()
	{
		if (this.jumpState == GamerScript.JumpState.PREPARE && this.mouseInteract != EMouseInteract.MOVE && StageGUIController.CanInteract() && this.CanInteract())
		{
			if (!this.alarmDone)
			{
				this.alarmTimer += Time.deltaTime;
			}
			if (this.alarmTimer >= GameDictionaries.GlobalSettings.StageGamerAlarmTime && !this.alarmDone)
			{
				this.StartAlarm();
				this.alarmDone = true;
			}
		}
	}

	private void ResetAlarm()
	{
		this.alarmTimer = 0f;
		this.alarmDone = false;
		this.StopAlarm();
	}

	/// <summary>
	/// Shows the alarm object and replays its animation from the start, and is also reachable from
	/// the GUI's alarm start event.
	/// </summary>
	private void StartAlarm()
	{
		if (this.alarm != null)
		{
			this.alarm.gameObject.SetActive(true);
			this.alarm.animation.Rewind();
			this.alarm.animation.Play();
		}
	}

	private void StopAlarm()
	{
		if (this.alarm != null)
		{
			this.alarm.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// States move from INIT to PREPARE when the jelly is created, from PREPARE to JUMP on release,
	/// and then to WAIT_ATTEMPT or GAMEOVER. RetryStage leads back to PREPARE.
	/// </summary>
	public enum JumpState
	{
		INIT,
		PREPARE,
		JUMP,
		WAIT_ATTEMPT,
		GAMEOVER
	}
}
