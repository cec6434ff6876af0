/*
 * Moves a player forward every frame, turns it on input, and kills it when it hits a barrier or
 * leaves the ground. Update moves the transform in grid or free mode and records each position
 * with the GameManager; LateUpdate expires props, raycasts for ground and updates the shadow.
 * Trigger and collision callbacks lead to Win, barrier breaking, Dead or checkpoint handling.
 * Death runs Dead, then OnDeadComplete, then GameOver one second later, while Revive plays the
 * recorded paths backwards in a DOTween sequence. The flags _alive, _deadComplete, _inRotation and
 * _transMissionInfo gate most methods, and the hide flags are kept so Start can reapply them.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using FensaTra;

namespace DorviNex
{
	[RequireComponent(typeof(BoxCollider))]
	[RequireComponent(typeof(Rigidbody))]
	public class PlayerController : MonoBehaviour
	{
		public float moveSpeed = 10f;
		public float rotateTime = 0.1f;
		public PlayerMoveMode moveMode;

		public class PropInfo{
			public PropFuncType funcType;
			public float beginTime;
			public float activeTime;
			public GameObject effect;
			public PropCompleteCallBack completeCallBack;
		}
		public delegate void PropCompleteCallBack();

		public bool alive{
			get{
				return _alive;
			}
		}

		public bool inRotation{
			get{
				return _inRotation;
			}
		}

		public bool inTransmission{
			get{
				return _transMissionInfo != null;
			}
		}
			

		/// <summary>
		/// Maps each logical direction to a world axis: Forward is world -z and Left is world +x,
		/// so the player's facing is mirrored against the world axes.
		/// </summary>
		public Vector3 curVectorDirection{
			get{
				switch(curDirection){
				case DirectionType.Forward :
					return Vector3.back;
				case DirectionType.Backward :
					return Vector3.forward;
				case DirectionType.Left :
					return Vector3.right;
				case DirectionType.Right :
					return Vector3.left;
				default :
					return Vector3.zero;
				}
			}
			// Snaps any vector to the nearest of the four axes, and the first minimum wins ties:
			// for example (0.707, 0, -0.707) is equally near back and right and becomes Forward,
			// and a zero vector, with all distances 1, also becomes Forward.
			private set{
				Vector3 v = value;
				v.Normalize ();
				float[] distances = new float[] {
					Vector3.Distance (v, Vector3.back),
					Vector3.Distance (v, Vector3.forward),
					Vector3.Distance (v, Vector3.right),
					Vector3.Distance (v, Vector3.left)
				};
				float min = Mathf.Min (distances);
				for (int i = 0; i < distances.Length; i++) {
					if (min == distances [i]) {
						// The cast turns indexes 0..3 into enum values one to four, so it agrees
						// with the getter only if Forward, Backward, Left and Right hold those
						// values in that order.
						curDirection = (DirectionType)(i + 1);
						break;
					}
				}
			}
		}
		
		public DirectionType curDirection {
			get {
				return _curDirection;
			}
			private set {
				_curDirection = value;
			}
		}



		DirectionType _rotateDirection = DirectionType.Right;
		public DirectionType rotateDirection {
			get {
				return _rotateDirection;
			}
		}

		public bool bulletTime;
		public BarrierHardnessType hardness;
		public GameObject balloonPrefab;
		public GameObject explosionPrefab;
		public GameObject revivePrefab;
		public GameObject drowningPrefab;
		public GameObject bulletTimePrefab;

		public GameObject hiddenShadow;
		[Range(-0.5f, 0.5f)]
		public float rotatePosFector;
		/// <summary>
		/// Children whose world rotation is reset to face world -z after every turn, so they do not
		/// turn with the player.
		/// </summary>
		public Transform[] worldBasedRotateChildren;

		private Transform _transform;
		private Rigidbody _rigidbody;
		private Animator _animator;

		/// <summary>
		/// Logical heading; turning changes it only when the rotation tween completes, so it lags
		/// the transform while a turn is in progress.
		/// </summary>
		private DirectionType _curDirection;
		private bool _alive;
		private bool _deadComplete;
		private bool _inRotation;
		private bool _inBulletTime;

		private Tween _moveTween;
		private Tween _rotationTween;
		/// <summary>
		/// Grid cell the player is heading into; a turn first tweens the player onto it.
		/// </summary>
		private Vector3 _fixedGridPosition;
		/// <summary>
		/// Cell where the last turn began; Vector3.zero means no turn is recorded, which allows a
		/// turn in the current cell.
		/// </summary>
		private Vector3 _lastRotateGridPosition;
		private TransMissionInfo _transMissionInfo;
		private GameObject _balloon;
		private GameObject _display;
		private GameObject _shadow;
		/// <summary>
		/// One entry per prop type; repeat uses extend the existing entry instead of adding a
		/// second.
		/// </summary>
		private Dictionary<PropFuncType, PropInfo> _propInfoDic;
		private Transform[] _groundChecks;
		private Transform[] _shadowChecks;
		private FootPrintController _footPrintCtrl;
		private InGameUI _inGameUI;

		bool _hidePlayer;
		bool _hideBalloon;
		bool _hideShadow;

		/// <summary>
		/// Hide, show and direction calls arriving before Start only set flags, and the end of
		/// Start applies them once the children are found.
		/// </summary>
		void Start(){
			_inGameUI = UIManager.Instance.FindUI<InGameUI>();
			_propInfoDic = new Dictionary<PropFuncType, PropInfo> ();
			_transform = GetComponent<Transform>();
			_footPrintCtrl = GetComponent<FootPrintController> ();
			_rigidbody = GetComponent<Rigidbody>();
			// Kinematic while alive so only Translate and tweens move the body; Dead clears it so
			// the body falls under physics.
			_rigidbody.isKinematic = true;
			_animator = GetComponentInChildren<Animator>();
			if(balloonPrefab != null){
				_balloon = GameObject.Instantiate (balloonPrefab);
				_balloon.GetComponent<Transform> ().position = _transform.position;
				_balloon.GetComponent<BalloonController> ().jointTo = _rigidbody;
			}
			// The display and shadow children are required, because later hide and show calls use
			// them without a null check.
			_display = _transform.FindChild ("display").gameObject;
			_shadow = _transform.FindChild ("shadow").gameObject;
			_fixedGridPosition = _transform.position;
			_curDirection = DirectionType.Forward;
			_alive = true;
			_deadComplete = false;
			{
				// Ground-check children are optional; without them checkOnTheGround casts a single
				// ray from the player's own position.
				Transform node = _transform.FindChild ("groundcheck");
				if(node != null){
					_groundChecks = new Transform[node.childCount];
					for (int i = 0; i < node.childCount; i++) {
						_groundChecks [i] = node.GetChild (i);
					}
				}
			}
			{
				Transform node = _transform.FindChild ("shadowcheck");
				if(node){
					_shadowChecks = new Transform[node.childCount];
					for (int i = 0; i < node.childCount; i++) {
						_shadowChecks[i] = node.GetChild (i);
					}
				}
			}
			if (bulletTime) {
				// Unscaled animation keeps the animator at full speed when the time scale is
				// slowed, matching the tweens that use SetUpdate(bulletTime).
				_animator.updateMode = AnimatorUpdateMode.UnscaledTime;
			} else {
				_animator.updateMode = AnimatorUpdateMode.Normal;
			}
			if (_hidePlayer) {
				HidePlayer (false, true);
			}
			if (_hideShadow) {
				HideShadow ();
			}
			if (_hideBalloon) {
				HideBalloon ();
			}
				
		}

		// Update is called once per frame
		void Update () {
			MovementUpdate ();
		}

		void LateUpdate(){
			CheckUpdate ();
		}

		/// <summary>
		/// While in transmission every trigger is ignored, so Revive's replay can pass through
		/// barriers and end areas safely.
		/// </summary>
		void OnTriggerEnter(Collider other){
			if (inTransmission) {
				return;
			}
			string tag = other.gameObject.tag;
			if (_alive) {
				if (tag == "EndArea") {
					Win ();
					GameManager.Instance.LevelClear ();
				} else if (tag == "Barrier") {
					Barrier barrier = other.GetComponent<Barrier> ();
					// A Barrier-tagged object with no Barrier component counts as Concrete, and
					// only strictly greater player hardness breaks it; an equal hardness kills the
					// player.
					BarrierHardnessType barrierHardness = barrier == null ? BarrierHardnessType.Concrete : barrier.hardness;
					if (hardness > barrierHardness) {
						if (barrier) {
							DestroyBarrier (barrier);
						}else{
							DestroyBarrier (other.gameObject);
						}
					} else {
						Dead (PlayerDeadType.Explosion);
					}
				} else if (tag == "CheckPoint") {
					CheckPoint chk = other.GetComponent<CheckPoint> ();
					// Each checkpoint is handled once; a CheckPoint component is expected on every
					// CheckPoint-tagged object.
					if (!chk.triggered) {
						float checkTime = GameManager.Instance.SetCheckPoint (chk.uniqueId);
						OnPassCheckPoint (other.transform, checkTime);
					}
				}
			}else{
				// After death only these tags matter; they end the death early, and the
				// _deadComplete guard in OnDeadComplete makes the first of them win.
				if (tag == "OutSideBarrier") {
					OnDeadComplete ();
				}else if(tag == "Water"){
					OnDeadComplete (drowningPrefab, SoundType.DrowningDeath);
				}
			}
		}

		void OnCollisionEnter(Collision collision){
			if (inTransmission) {
				return;
			}
			string tag = collision.gameObject.tag;
			if (!_alive) {
				if (tag == "OutSideBarrier") {
					OnDeadComplete ();
				}
			}
		}

		/// <summary>
		/// A non-null info blocks movement, input and hit handling; passing null ends transmission.
		/// Any turn in progress is cancelled first.
		/// </summary>
		public void SetTransMission(TransMissionInfo info){
			_transMissionInfo = info;
			CancelCurrentRotation ();
		}

		public TransMissionInfo GetTransMission(){
			return _transMissionInfo;
		}

		public void SetActionType(PlayerActionType type){
			_animator.SetBool ("climb", type == PlayerActionType.Climb);
		}

		public void HideShadow(){
			_hideShadow = true;
			if(!_alive){
				return;
			}
			_shadow.SetActive (false);
		}

		public void ShowShadow(){
			_hideShadow = false;
			if(!_alive){
				return;
			}
			_shadow.SetActive (true);
		}

		/// <summary>
		/// The flag is recorded even when the call returns early, so a later Start or revival can
		/// reapply it; enforce lets OnDeadComplete hide a player already marked dead.
		/// </summary>
		public void HidePlayer(bool enforce = false, bool withShadow = true){
			_hidePlayer = true;
			if (!_alive && !enforce) {
				return;
			}
			DisableTrail ();
			if(withShadow){
				HideShadow ();
			}
			_footPrintCtrl.enabled = false;
			_display.SetActive (false);

		}

		public void ShowPlayer(bool enforce = false, bool withShadow = true){
			_hidePlayer = false;
			if (!_alive && !enforce) {
				return;
			}
			EnableTrail ();
			if(withShadow){
				ShowShadow ();
			}
			_footPrintCtrl.enabled = true;
			_display.SetActive (true);
		}

		public void HideBalloon(){
			_hideBalloon = true;
			if(!_alive){
				return;
			}
			if (_balloon) {
				_balloon.GetComponent<BalloonController> ().Hide ();
			}
		}

		public void ShowBalloon(){
			_hideBalloon = false;
			if(!_alive){
				return;
			}
			if (_balloon) {
				_balloon.GetComponent<BalloonController> ().Show ();
			}
		}

		public void DestroyBalloon(){
			if (_balloon) {
				Destroy (_balloon);
			}
		}

		public void HideAll(){
			HidePlayer (false,true);
			HideBalloon ();
		}

		public void ShowAll(){
			ShowPlayer (false,true);
			ShowBalloon ();
		}
			
		/// <summary>
		/// Switchs the move direction.
		/// triggerInPause 暂停状态下能够响应
		/// </summary>
		public void SwitchMoveDirection(bool triggerInPause = false){
			// With triggerInPause true the turn works only while paused, otherwise only while the
			// game is started.
			if(triggerInPause){
				if(GameManager.Instance.gameStatus != GameStatusType.PAUSE){
					return;
				}
			}else{
				if(GameManager.Instance.gameStatus != GameStatusType.STARTED){
					return;
				}
			}
			if(!_alive){
				return;
			}
			if(inTransmission){
				return;
			}
			if(inRotation){
				return;
			}
			float time = rotateTime;
			if(moveMode == PlayerMoveMode.Grid){
				// In grid mode a second turn in the same cell is refused until the player enters a
				// new cell or the last turn is cancelled.
				if(_lastRotateGridPosition.Equals(_fixedGridPosition)){
					return;
				}
				float distance = Vector3.Distance (_transform.position, _fixedGridPosition);
				// The turn lasts long enough to also slide onto the cell: at distance 0.5 and
				// speed 10 that is 0.05 s, so rotateTime 0.1 is used; at distance 2 it would be
				// 0.2 s.
				time = Mathf.Max(time, distance / moveSpeed);
				_moveTween = _transform.DOMove (_fixedGridPosition, time)
					.SetEase (Ease.Linear)
					.SetUpdate (bulletTime)
					.OnComplete (() => {
					_moveTween = null;
				});
				_lastRotateGridPosition = _fixedGridPosition;
			}
			Vector3 rotation;
			switch(_rotateDirection){
			case DirectionType.Left :
				rotation = new Vector3(0,-90,0);
				break;
			case DirectionType.Right :
				rotation = new Vector3(0,90,0);
				break;
			default :
				rotation = Vector3.zero;
				break;
			}
			// A relative 90 degree turn about y; MovementUpdate stops translating in grid mode
			// while _inRotation is set, so this move tween alone positions the player.
			_rotationTween = _transform.DORotate (rotation, time, RotateMode.Fast)
				.SetEase (Ease.Linear)
				.SetUpdate (bulletTime)
				.SetRelative ()
				.OnUpdate (() => {
				RecalculateWorldBasedChildRotation ();
				})
				.OnComplete (() => {
				// Snaps the logical heading from the turned transform through the
				// curVectorDirection setter.
				curVectorDirection = _transform.forward;
				_inRotation = false;
				_rotationTween = null;
			});
			_inRotation = true;

			SoundManager.Instance.PlaySound (SoundType.TrunAround);
		}

		/// <summary>
		/// Killing without completing skips OnComplete, so the facing is restored from the old
		/// curDirection here, and clearing the last turn cell allows an immediate new turn.
		/// </summary>
		public bool CancelCurrentRotation(){
			if(inRotation){
				_rotationTween.Kill (false);
				_transform.forward = curVectorDirection;
				_lastRotateGridPosition = Vector3.zero;
				_inRotation = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Marks the current cell as already turned in, which blocks SwitchMoveDirection until the
		/// player reaches the next cell.
		/// </summary>
		public void DisableRotationInCurrentGrid(){
			if(moveMode == PlayerMoveMode.Grid){
				_fixedGridPosition = CalculateFixedGrid ();
				_lastRotateGridPosition = _fixedGridPosition;
			}
		}

		/// <summary>
		/// Changes the input direction to.
		/// If enforce = false, there are three conditons that can't change:
		///   1.In rotating;
		///   2.Game is not running
		///   3.Player is dead
		/// </summary>
		public bool ChangeMoveDirectionTo(DirectionType directionType, bool enforce = false){
			if(!enforce){
				if(GameManager.Instance.gameStatus != GameStatusType.STARTED){
					return false;
				}
				if(!_alive){
					return false;
				}
				if(inRotation){
					return false;
				}
			}
			// Sets the logical direction first so the getter below yields the matching world
			// vector, which is then applied as an instant look rotation.
			curDirection = directionType;
			Vector3 direction = curVectorDirection;
			Quaternion rotation = _transform.rotation;
			rotation.SetLookRotation (direction);
			_transform.rotation = rotation;
			RecalculateWorldBasedChildRotation ();
			return true;
		}

		public void UseProp(PropFuncType functionalType, float activeTime, GameObject effectPrefab = null){
			
			PropInfo info;
			// A new prop starts now; a repeat use pushes beginTime forward by activeTime, so a 5 s
			// prop used at t=10 and again with 5 expires at 20 instead of 15.
			if(!_propInfoDic.ContainsKey(functionalType)){
				info = new PropInfo ();
				info.funcType = functionalType;
				info.activeTime = activeTime;
				info.beginTime = Time.time;
				info.effect = null;
				info.completeCallBack = null;
			}else{
				info = _propInfoDic [functionalType];
				info.beginTime = info.beginTime + activeTime;
			}

			switch(functionalType){
				case PropFuncType.ReverseRotateDir : {
						// The flip only happens from Right, and cleanup restores Right through the
						// callback; a repeat use while already Left keeps the earlier callback.
						if(_rotateDirection == DirectionType.Right){
							SetRotateDirectionLeft ();
							info.completeCallBack = SetRotateDirectionRight;
							SoundManager.Instance.PlaySound (SoundType.DrinkBeer);
						}
					}
					break;
			}
			// Repeated use replaces the effect with a new one; the earlier one is destroyed.
			if (effectPrefab != null) {
				if (info.effect != null) {
					Destroy (info.effect);
				}
				GameObject effect = GameObject.Instantiate (effectPrefab);
				effect.transform.position = _transform.position;
				effect.transform.parent = _transform;
				info.effect = effect;
			}
			_propInfoDic[functionalType] = info;
		}



		/// <summary>
		/// The callback runs before removal, so restoring callbacks such as SetRotateDirectionRight
		/// take effect whenever a prop ends, expires or is cleared by death or checkpoint.
		/// </summary>
		public void CleanUpPropEffect(PropInfo info, bool deleteFromDic = true){
			if(info.effect != null){
				Destroy (info.effect);
			}
			if (info.completeCallBack != null) {
				info.completeCallBack ();
			}
			// Callers that are enumerating the dictionary pass false, because removing entries
			// during a foreach would throw.
			if(deleteFromDic) {
				_propInfoDic.Remove (info.funcType);	
			}
		}
			

		public void CleanUpPropEffect(PropFuncType type, bool deleteFromDic = true){
			// The indexer throws if the type has no active entry.
			PropInfo info = _propInfoDic [type];
			CleanUpPropEffect (info, deleteFromDic);
		}

		public void CleanUpAllPropEffect(){
			foreach (KeyValuePair<PropFuncType,PropInfo> pair in _propInfoDic) {
				PropInfo info = pair.Value;
				CleanUpPropEffect (info, false);
			}
			_propInfoDic.Clear ();
		}

		public void EnterBulletTime(){
			if(bulletTimePrefab != null){
				// The effect is parented to the player's parent, so it stays where it was spawned
				// instead of following the player.
				GameObject effect = GameObject.Instantiate (bulletTimePrefab, _transform.position, Quaternion.identity);
				effect.transform.parent = _transform.parent; 
			}
			_inBulletTime = true;
		}

		public void ExitBulletTime(){
            _inBulletTime = false;
		}

		public void Revive(System.Action completeCallback = null){
			// Matches the instance that OnDeadComplete renamed to the prefab's name.
			GameObject oldExplosion = GameObject.Find (explosionPrefab.name);
			if (oldExplosion != null) {
				Destroy (oldExplosion);
			}
			// A non-null transmission info keeps movement, input, triggers and LateUpdate checks
			// off during the whole replay; OnComplete clears it.
			_transMissionInfo = new TransMissionInfo ();
			HideAll ();
			// Alive again, so a GameOver still pending from the death is skipped.
			_alive = true;
			_deadComplete = false;
			GetComponent<Rigidbody> ().isKinematic = true;
			if(revivePrefab != null){
				GameObject effect = GameObject.Instantiate (revivePrefab, transform.position, Quaternion.identity);
				effect.transform.localEulerAngles = revivePrefab.transform.localEulerAngles;
				effect.transform.parent = transform.parent; 
			}
			LevelData data = GameManager.Instance.levelData;
			List<WayPointData> pastPath = data.passedPath;
			List<WayPointData> deadPath = data.deadPath;
			Transform trans = GetComponent<Transform> ();
			Sequence seq = DOTween.Sequence ();
			seq.AppendInterval (0.2f);
			seq.AppendCallback (() => {
				ShowPlayer (false, true);
			});
			seq.AppendInterval (0.1f);
			// The death path plays back newest first at a quarter of each step's recorded time.
			for (int i = deadPath.Count - 1; i >= 0; i--) {
				WayPointData way = deadPath [i];
				float moveTime = way.deltaTime / 4f;
				seq.Append (trans.DOMove (way.position, moveTime).SetEase (Ease.Linear))
					.Join (trans.DORotate (way.rotation.eulerAngles, moveTime)
							.SetEase (Ease.Linear));
			}
			// The past path plays at 0.05 s per step or faster so it takes at most 2 s: 100 points
			// give 0.02 s each, 20 points give 0.05 s each for 1 s, and an empty list gives 0.05
			// with no steps.
			float revertMoveTime = Mathf.Min (2f / pastPath.Count, 0.05f);
			for (int i = pastPath.Count - 1; i >= 0; i--) {
				WayPointData way = pastPath [i];
				// Points recorded during transmission are replayed hidden, the rest visible.
				if (way.isTransmission) {
					seq.AppendCallback (() => {
						HideAll ();
					});
				} else {
					seq.AppendCallback (() => {
						ShowPlayer (false, true);
					});
				}
				seq.Append (trans.DOMove (way.position, revertMoveTime).SetEase (Ease.Linear))
					.Join (trans.DORotate (way.rotation.eulerAngles, revertMoveTime)
						.SetEase (Ease.Linear));
			}
			seq.OnUpdate (() => {
				RecalculateWorldBasedChildRotation ();
				checkShadow ();
			});
			seq.OnComplete (() => {
				_transMissionInfo = null;
				ShowAll ();
				// This is not enforced, so the heading resets only if the game is started by then.
				ChangeMoveDirectionTo (DirectionType.Forward);
				if(completeCallback !=null){
					completeCallback ();
				}
			});
			seq.Play ();
		}
			
		public void Dead(PlayerDeadType deadType){
			if(!_alive){
				return;
			}
			_alive = false;
			// Handing the body to physics lets it fall and hit OutSideBarrier, which
			// OnCollisionEnter turns into OnDeadComplete.
			_rigidbody.isKinematic = false;
			UIManager.Instance.DisableUITouch ();
			switch(deadType){
			case PlayerDeadType.Explosion :
				OnDeadComplete ();
				break;
			case PlayerDeadType.Drop : {
					Sequence seq = DOTween.Sequence ();
					// A drop death sinks 4.8 units over 0.5 s before the death effect; other death
					// types finish at once.
					seq.Append (_transform.DOMoveY (-4.8f, 0.5f).SetRelative ().SetEase (Ease.InSine))
						.SetUpdate (bulletTime).AppendCallback (OnDeadComplete);
				}
				break;
			default :
				OnDeadComplete ();
				break;
			}
			_shadow.SetActive (false);
			if(_balloon){
				_balloon.GetComponent<BalloonController> ().Disconnect (true);
			}
			GameManager.Instance.PlayerDie ();
		}
			

		/// <summary>
		/// get out of the game.
		/// </summary>
		public void Win(){
			// Clearing _alive stops the LateUpdate checks and the living-player trigger handling;
			// MovementUpdate checks _deadComplete, not _alive.
			_alive = false;
			_transform.DORotate (new Vector3(0,90,0), 0.6f, RotateMode.Fast)
				.SetEase (Ease.Linear).SetLoops (-1, LoopType.Yoyo);
		}

		void MovementUpdate(){
			if(GameManager.Instance.gameStatus != GameStatusType.STARTED){
				return;
			}
			// Recording happens before the transmission check, so frames spent in transmission are
			// also stored and Revive can replay them hidden.
			RecordPassedPos ();
			if(inTransmission){
				return;
			}
			if(_deadComplete){
				return;
			}
			// With bulletTime the movement ignores the time scale, matching the unscaled animator
			// and tweens.
			float time = bulletTime ? Time.unscaledDeltaTime : Time.deltaTime;
			if (moveMode == PlayerMoveMode.Grid) {
				if (inRotation) {
					return;
				} else {
					Vector3 previousGrid = _fixedGridPosition;
					_fixedGridPosition = CalculateFixedGrid ();
					if (!_fixedGridPosition.Equals (previousGrid)) {
						//Move到新的格子上
						_lastRotateGridPosition = Vector3.zero;
					}
					// Translate is in local space, so the player always moves along its own
					// facing.
					_transform.Translate (Vector3.forward * moveSpeed * time);
				}
			}else{
				_transform.Translate (Vector3.forward * moveSpeed * time);
			}
		}

		void CheckUpdate(){
			if(GameManager.Instance.gameStatus != GameStatusType.STARTED){
				return;
			}
			if(!_alive){
				return;
			}
			if(inTransmission){
				return;
			}
			// Props expire before the ground check, so a prop's cleanup callback runs even on the
			// frame the player falls.
			checkPropStatus ();
			checkOnTheGround ();
			checkShadow ();
		}

		void checkPropStatus(){
			List<PropFuncType> needDestroyList = new List<PropFuncType> ();
			foreach (KeyValuePair<PropFuncType,PropInfo> pair in _propInfoDic) {
				PropFuncType type = pair.Key;
				PropInfo info = pair.Value;
				// An activeTime of zero or less never expires here; such props end only through
				// the cleanup calls.
				if (info.activeTime > 0 && Time.time > info.beginTime + info.activeTime) {
					CleanUpPropEffect (info, false);
					needDestroyList.Add (type);
				}
			}
			// Keys are removed after enumeration, because changing the dictionary inside the
			// foreach would throw.
			foreach (PropFuncType type in needDestroyList) {
				_propInfoDic.Remove (type);
			}
			needDestroyList.Clear ();
		}

		void checkOnTheGround(){
			if (_groundChecks == null || _groundChecks.Length == 0) {
				if (!TestOnTheGround (_transform.position)) {
					Dead (PlayerDeadType.Drop);
				}
			} else {
				if (!TestOnTheGround (_groundChecks)) {
					Dead (PlayerDeadType.Drop);
				}
			}
		}

		void checkShadow(){
			if (_shadowChecks != null && hiddenShadow != null) {
				// The hidden shadow shows only while no shadow-check ray hits a DeadArea.
				hiddenShadow.SetActive (TestOnTheGround(_shadowChecks));
			}
		}

		void DestroyBarrier(GameObject barrier){
			Destroy (barrier);
			GameManager.Instance.ShakeCamera ();
		}

		void DestroyBarrier(Barrier barrier){
			barrier.Broken ();
			GameManager.Instance.ShakeCamera ();
		}

		void RecordPassedPos(){
			GameManager.Instance.RecordPassedPos (_transform.position, _transform.rotation,
				inTransmission, _alive);
		}

		/// <summary>
		/// Rounds the point a little ahead of the player along its heading: at x 2.3 heading +x, a
		/// factor of 0 rounds 2.8 to cell 3, while a factor of -0.4 rounds 2.4 to cell 2.
		/// </summary>
		Vector3 CalculateFixedGrid(){
			Vector3 fix = _transform.position;
			fix.x = Mathf.RoundToInt (_transform.position.x + curVectorDirection.x * (0.5f + rotatePosFector));
			fix.z = Mathf.RoundToInt (_transform.position.z + curVectorDirection.z * (0.5f + rotatePosFector));
			return fix;
		}

		void RecalculateWorldBasedChildRotation(){
			foreach (Transform child in worldBasedRotateChildren) {
				Quaternion rotation = child.rotation;
				rotation.SetLookRotation (Vector3.back);
				child.rotation = rotation;
			}
		}

		void SetRotateDirectionLeft(){
			_rotateDirection = DirectionType.Left;
			// If a turn was in progress it is cancelled and restarted in the new direction;
			// otherwise only the next turn changes.
			if(CancelCurrentRotation ()){
				SwitchMoveDirection();
			}
		}

		void SetRotateDirectionRight(){
			_rotateDirection = DirectionType.Right;
			if(CancelCurrentRotation ()){
				SwitchMoveDirection();
			}
		}
			
		void DisableTrail(){
			if(!_alive){
				return;
			}
			TrailController trail = GetComponent<TrailController> ();
			if(trail != null){
				trail.End ();
			}
		}


		void EnableTrail(){
			if(!_alive){
				return;
			}
			TrailController trail = GetComponent<TrailController> ();
			if(trail != null){
				trail.Begin ();
			}
		}

		/// <summary>
		/// The default death uses the explosion prefab, which Revive later finds by name.
		/// </summary>
		void OnDeadComplete(){
			OnDeadComplete (explosionPrefab, SoundType.Death);
		}

		void OnDeadComplete(GameObject deadEffectPrefab, SoundType deadEffectSound){
			// The first caller wins, so physics hits arriving after a drop or explosion do not
			// spawn a second effect.
			if(!_deadComplete){
				_deadComplete = true;
				if (deadEffectPrefab != null) {
					GameObject effect = GameObject.Instantiate (deadEffectPrefab, _transform.position, Quaternion.identity);
					effect.name = deadEffectPrefab.name;
					effect.transform.localEulerAngles = deadEffectPrefab.transform.localEulerAngles;
					SoundManager.Instance.PlaySound (deadEffectSound);
				}
				//delete all Prop
				CleanUpAllPropEffect ();
				HidePlayer (true, true);
				// The delay leaves a one-second window in which Revive can set _alive again and
				// cancel the game over.
				Invoke ("GameOver", 1f);
			}
		}

		void GameOver(){
			if(_alive){
				return;
			}
			if(!_deadComplete){
				return;
			}
			// The player object is destroyed before the GameManager is told the game is over.
			Destroy (gameObject);
			GameManager.Instance.GameOver ();
		}

		void OnPassCheckPoint(Transform checkPoint, float checkTime){
			CheckPoint chk = checkPoint.GetComponent<CheckPoint>();
			chk.BarriersAppear(CommonFunc.TransSecondToString(checkTime, false));
			CleanUpAllPropEffect ();
		}

		/// <summary>
		/// Casts from each point along the player's local down for 10 units; the ground is missing
		/// only if the nearest hit is a dead area, and hitting nothing counts as ground.
		/// </summary>
		bool TestOnTheGround(Transform[] transforms, string deadAreaTag = "DeadArea"){
			Vector3 down = _transform.TransformDirection(Vector3.down);
			RaycastHit hit;
			for (int i = 0; i < transforms.Length; i++) {
				var ray = new Ray (transforms[i].position, down);
				if ((Physics.Raycast (ray, out hit,10f))) {
					if (hit.collider.CompareTag (deadAreaTag)) {
						return false;
					}
				}
			}
			return true;
		}

		bool TestOnTheGround(Vector3[] positions, string deadAreaTag = "DeadArea"){
			Vector3 down = _transform.TransformDirection(Vector3.down);
			RaycastHit hit;
			for (int i = 0; i < positions.Length; i++) {
				var ray = new Ray (positions[i], down);
				if ((Physics.Raycast (ray, out hit,10f))) {
					if (hit.collider.CompareTag (deadAreaTag)) {
						return false;
					}
				}
			}
			return true;
		}

		bool TestOnTheGround(Vector3 position, string deadAreaTag = "DeadArea"){
			// Falls back to GetComponent when Start has not yet cached the transform.
			var trans = _transform ? _transform : GetComponent<Transform>();
			Vector3 down = trans.TransformDirection(Vector3.down);
			RaycastHit hit;
			var ray = new Ray (position, down);
			if ((Physics.Raycast (ray, out hit,10f))) {
				if (hit.collider.CompareTag (deadAreaTag)) {
					return false;
				}
			}
			return true;
		}
	}
}
